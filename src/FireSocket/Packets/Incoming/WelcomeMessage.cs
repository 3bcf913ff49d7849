/*
 * Incoming message with only the base fields; Deserialize copies timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class WelcomeMessage : Message
    {
        public WelcomeMessage ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            WelcomeMessage obj = new WelcomeMessage ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
