namespace FireSocket.Packets
{
    /// <summary>
    /// mortaging false asks to redeem the land.
    /// </summary>
    public class MortageRequestCmd : OutPacketMessage
    {
        public MortageRequestCmd ()
        {

        }

        public MortageRequestCmd (int landID, bool mortaging)
        {
            this.landID = landID;
            this.mortaging = mortaging;
        }

        public int landID { get; set; }

        public bool mortaging { get; set; }
    }
}
