/*
 * Incoming message with no fields; it declares no Deserialize, so Message's applies.
 */
namespace FireSocket.Packets.Incoming
{
    public class ChooseDiceResponseCmd : Message
    {
        public ChooseDiceResponseCmd ()
        {

        }
    }
}
