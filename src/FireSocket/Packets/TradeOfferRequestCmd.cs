namespace FireSocket.Packets
{
    /// <summary>
    /// An offer to playerID, seen from the offerer: the money it pays and receives, and the board
    /// indexes it gives and gets.
    /// </summary>
    public class TradeOfferRequestCmd : OutPacketMessage
    {
        public TradeOfferRequestCmd ()
        {

        }

        public TradeOfferRequestCmd (int playerID, int pay, int receive, int[] give, int[] get)
        {
            this.playerID = playerID;
            this.pay = pay;
            this.receive = receive;
            this.give = give;
            this.get = get;
        }

        public int playerID { get; set; }

        public int pay { get; set; }

        public int receive { get; set; }

        public int[] give { get; set; }

        public int[] get { get; set; }
    }
}
