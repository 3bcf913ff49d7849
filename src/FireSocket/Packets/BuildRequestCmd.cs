/*
 * Outgoing request to build on the land whose board index is landID.
 */
namespace FireSocket.Packets
{
    public class BuildRequestCmd : OutPacketMessage
    {
        public BuildRequestCmd ()
        {

        }

        public BuildRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
