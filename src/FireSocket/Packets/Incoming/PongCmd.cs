/*
 * Incoming reply with no fields of its own; Deserialize copies only timeout and errorCode from the
 * JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PongCmd : Message
    {
        public PongCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            PongCmd obj = new PongCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
