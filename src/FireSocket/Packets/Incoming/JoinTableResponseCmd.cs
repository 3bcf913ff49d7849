/*
 * Incoming reply holding only the base fields; Deserialize copies timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class JoinTableResponseCmd : Message
    {
        public JoinTableResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            JoinTableResponseCmd obj = new JoinTableResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
