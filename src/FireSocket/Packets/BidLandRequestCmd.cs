/*
 * Outgoing bid of bidPrice for the land at landID; it can also be built empty and filled through
 * its setters.
 */
namespace FireSocket.Packets
{
    public class BidLandRequestCmd : OutPacketMessage
    {
        public BidLandRequestCmd ()
        {

        }

        public BidLandRequestCmd (int bidPrice, int landID)
        {
            this.bidPrice = bidPrice;
            this.landID = landID;
        }

        public int bidPrice { get; set; }

        public int landID { get; set; }
    }
}
