/*
 * Incoming reply with no fields of its own; Deserialize copies only timeout and errorCode from the
 * JSON node into a fresh instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class WheelResponseCmd : Message
    {
        public WheelResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            WheelResponseCmd obj = new WheelResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
