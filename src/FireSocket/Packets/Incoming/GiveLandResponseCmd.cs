/*
 * Incoming reply with no fields of its own; Deserialize builds a fresh instance and copies only
 * timeout and errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class GiveLandResponseCmd : Message
    {
        public GiveLandResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            GiveLandResponseCmd obj = new GiveLandResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
