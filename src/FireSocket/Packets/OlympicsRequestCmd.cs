/*
 * Request carrying the board index of the land chosen for the olympics; built empty, landID is 0.
 */
namespace FireSocket.Packets
{
    public class OlympicsRequestCmd : OutPacketMessage
    {
        public OlympicsRequestCmd ()
        {

        }

        public OlympicsRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
