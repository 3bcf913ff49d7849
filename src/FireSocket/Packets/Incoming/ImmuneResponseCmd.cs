/*
 * Incoming reply with no fields of its own; Deserialize creates an instance and copies timeout and
 * errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ImmuneResponseCmd : Message
    {
        public ImmuneResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            ImmuneResponseCmd obj = new ImmuneResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
