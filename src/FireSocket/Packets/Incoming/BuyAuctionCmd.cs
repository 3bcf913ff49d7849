using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Asks the current player to buy or auction the land at board index landID.
    /// </summary>
    public class BuyAuctionCmd : Message
    {
        public BuyAuctionCmd ()
        {

        }

        public BuyAuctionCmd (int landID, int timeout = 0)
        {
            this.landID = landID;
            this.timeout = timeout;
        }

        public int landID { get; set; }

        new public static Message Deserialize (JSONNode N) {
            BuyAuctionCmd obj = new BuyAuctionCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.landID = N ["landID"].AsInt;
            return obj;
        }
    }
}
