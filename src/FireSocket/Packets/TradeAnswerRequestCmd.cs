/*
 * Answer to a received trade offer: true accepts it, false refuses; built empty, accept is false.
 */
namespace FireSocket.Packets
{
    public class TradeAnswerRequestCmd : OutPacketMessage
    {
        public TradeAnswerRequestCmd ()
        {

        }

        public TradeAnswerRequestCmd (bool accept)
        {
            this.accept = accept;
        }

        public bool accept { get; set; }
    }
}
