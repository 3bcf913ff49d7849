/*
 * Incoming reply that adds no fields to the base; Deserialize builds an instance and copies
 * timeout and errorCode from the node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class RollDicesResponseCmd : Message
    {
        public RollDicesResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            RollDicesResponseCmd obj = new RollDicesResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
