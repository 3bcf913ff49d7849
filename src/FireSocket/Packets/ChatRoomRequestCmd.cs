/*
 * Outgoing chat line for the room; it holds only the text, and no sender field.
 */
namespace FireSocket.Packets
{
    public class ChatRoomRequestCmd : OutPacketMessage
    {
        public ChatRoomRequestCmd ()
        {

        }

        public ChatRoomRequestCmd (string message)
        {
            this.message = message;
        }

        public string message { get; set; }
    }
}
