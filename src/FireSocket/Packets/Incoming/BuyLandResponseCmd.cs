/*
 * Incoming message with no fields of its own; Deserialize fills only timeout and errorCode, so any
 * other JSON keys are ignored.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class BuyLandResponseCmd : Message
    {
        public BuyLandResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            BuyLandResponseCmd obj = new BuyLandResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
