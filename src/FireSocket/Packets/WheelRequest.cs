/*
 * Request carrying one integer, percents; the empty constructor leaves it at 0.
 */
namespace FireSocket.Packets
{
    public class WheelRequest : OutPacketMessage
    {
        public WheelRequest ()
        {

        }

        public WheelRequest (int percents)
        {
            this.percents = percents;
        }

        public int percents { get; set; }
    }
}
