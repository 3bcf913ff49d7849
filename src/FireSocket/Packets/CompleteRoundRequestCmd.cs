namespace FireSocket.Packets
{
    /// <summary>
    /// Ends the turn; success false means the player gives up (bankrupt).
    /// </summary>
    public class CompleteRoundRequestCmd : OutPacketMessage
    {
        public CompleteRoundRequestCmd ()
        {

        }

        public CompleteRoundRequestCmd (bool success)
        {
            this.success = success;
        }

        public bool success { get; set; }
    }
}
