/*
 * Incoming reply that adds nothing to the base message; Deserialize copies only timeout and
 * errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class HitResponseCmd : Message
    {
        public HitResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            HitResponseCmd obj = new HitResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
