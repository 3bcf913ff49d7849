/*
 * Incoming message with only the base fields; Deserialize copies timeout and errorCode from the
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class SearchingCmd : Message
    {
        public SearchingCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            SearchingCmd obj = new SearchingCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
