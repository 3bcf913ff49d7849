/*
 * Incoming reply with no fields of its own; Deserialize creates an instance and copies only
 * timeout and errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OlympicsResponseCmd : Message
    {
        public OlympicsResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            OlympicsResponseCmd obj = new OlympicsResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
