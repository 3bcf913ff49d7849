/*
 * Incoming reply adding nothing to the base; Deserialize copies timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class SellResponseCmd : Message
    {
        public SellResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            SellResponseCmd obj = new SellResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
