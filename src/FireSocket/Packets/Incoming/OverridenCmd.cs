/*
 * Incoming message carrying only the base fields; Deserialize copies timeout and errorCode from
 * the JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OverridenCmd : Message
    {
        public OverridenCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            OverridenCmd obj = new OverridenCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
