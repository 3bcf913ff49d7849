namespace FireSocket.Packets
{
    /// <summary>
    /// Leaves the auction for the land.
    /// </summary>
    public class GiveLandRequestCmd : OutPacketMessage
    {
        public GiveLandRequestCmd ()
        {

        }

        public GiveLandRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
