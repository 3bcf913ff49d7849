/*
 * Incoming reply with no fields of its own; Deserialize copies only timeout and errorCode from the
 * JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class WatchResponseCmd : Message
    {
        public WatchResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            WatchResponseCmd obj = new WatchResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
