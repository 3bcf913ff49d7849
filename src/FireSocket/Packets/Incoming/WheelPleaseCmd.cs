/*
 * Incoming message adding nothing to the base; Deserialize copies timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class WheelPleaseCmd : Message
    {
        public WheelPleaseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            WheelPleaseCmd obj = new WheelPleaseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
