/*
 * Incoming message with only the base fields; Deserialize copies timeout and errorCode from the
 * JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class TablesCmd : Message
    {
        public TablesCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            TablesCmd obj = new TablesCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
