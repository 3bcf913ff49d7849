/*
 * Incoming free-text message, which Deserialize reads from a parsed JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class AdminMessage : Message
    {
        public AdminMessage ()
        {

        }

        public string message { get; set; }

        /// <summary>
        /// Because the method is static, 'new' only hides Message.Deserialize, and this version
        /// runs only when called through AdminMessage.
        /// </summary>
        new public static Message Deserialize (JSONNode N) {
            AdminMessage obj = new AdminMessage ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.message = N ["message"].Value;
            return obj;
        }
    }
}
