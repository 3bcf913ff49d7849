/*
 * Purchase request with no fields; it names no land of its own.
 */
namespace FireSocket.Packets
{
    public class BuyLandRequestCmd : OutPacketMessage
    {
        public BuyLandRequestCmd ()
        {

        }
    }
}
