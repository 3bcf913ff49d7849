/*
 * Sell request naming a land by its board index; the empty constructor leaves landID at 0.
 */
namespace FireSocket.Packets
{
    public class SellRequestCmd : OutPacketMessage
    {
        public SellRequestCmd ()
        {

        }

        public SellRequestCmd (int landID)
        {
            this.landID = landID;
        }

        public int landID { get; set; }
    }
}
