/*
 * Outgoing request naming one land by its board index, landID, which is its only field.
 */
namespace FireSocket.Packets
{
    public class HitRequestCmd : OutPacketMessage
    {
        public HitRequestCmd ()
        {

        }

        public HitRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
