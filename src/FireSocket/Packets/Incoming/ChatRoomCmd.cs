/*
 * Incoming chat line with a numeric sender and the text in message; Deserialize fills both from
 * the JSON node after the shared timeout and errorCode.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ChatRoomCmd : Message
    {
        public ChatRoomCmd ()
        {

        }

        /// <summary>
        /// This constructor does not assign the inherited timeout and errorCode, which Deserialize
        /// does.
        /// </summary>
        public ChatRoomCmd (int sender, string message)
        {
            this.sender = sender;
            this.message = message;
        }

        public int sender { get; set; }

        public string message { get; set; }

        new public static Message Deserialize (JSONNode N) {
            ChatRoomCmd obj = new ChatRoomCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.sender = N ["sender"].AsInt;
            obj.message = N ["message"].Value;
            return obj;
        }
    }
}
