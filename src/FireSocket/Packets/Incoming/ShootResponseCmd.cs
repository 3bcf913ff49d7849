/*
 * Incoming reply with no fields of its own; Deserialize copies only timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ShootResponseCmd : Message
    {
        public ShootResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            ShootResponseCmd obj = new ShootResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
