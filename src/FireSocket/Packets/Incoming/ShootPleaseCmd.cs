/*
 * Incoming message carrying only the base fields; Deserialize copies timeout and errorCode from
 * the JSON node into a fresh instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ShootPleaseCmd : Message
    {
        public ShootPleaseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            ShootPleaseCmd obj = new ShootPleaseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
