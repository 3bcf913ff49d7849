/*
 * Outgoing request with no fields of its own, so it serializes as an empty object.
 */
namespace FireSocket.Packets
{
    public class RollDicesRequestCmd : OutPacketMessage
    {
        public RollDicesRequestCmd ()
        {

        }
    }
}
