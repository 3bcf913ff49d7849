/*
 * Incoming reply with no fields of its own; Deserialize creates an instance and copies only
 * timeout and errorCode from the node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class SeatOutResponseCmd : Message
    {
        public SeatOutResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            SeatOutResponseCmd obj = new SeatOutResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
