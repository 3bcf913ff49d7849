/*
 * Outgoing request with no fields, so its type alone carries the meaning.
 */
namespace FireSocket.Packets
{
    public class ImmuneRequestCmd : OutPacketMessage
    {
        public ImmuneRequestCmd ()
        {

        }
    }
}
