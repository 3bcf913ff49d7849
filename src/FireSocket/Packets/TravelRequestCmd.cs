/*
 * Travel request naming the destination land by board index; landID stays 0 unless set.
 */
namespace FireSocket.Packets
{
    public class TravelRequestCmd : OutPacketMessage
    {
        public TravelRequestCmd ()
        {

        }

        public TravelRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
