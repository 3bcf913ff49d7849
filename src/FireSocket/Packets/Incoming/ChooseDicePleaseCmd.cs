/*
 * Incoming prompt with no fields of its own; Deserialize reads only timeout and errorCode, and a
 * Bluetooth joiner waits out that timeout before delivering it.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ChooseDicePleaseCmd : Message
    {
        public ChooseDicePleaseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            ChooseDicePleaseCmd obj = new ChooseDicePleaseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
