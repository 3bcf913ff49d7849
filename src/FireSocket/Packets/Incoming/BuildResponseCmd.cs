/*
 * Incoming message with no fields of its own; Deserialize reads only the shared timeout and
 * errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class BuildResponseCmd : Message
    {
        public BuildResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            BuildResponseCmd obj = new BuildResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
