/*
 * Incoming message with no data of its own: Deserialize copies timeout and errorCode from the JSON
 * node and nothing else.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class CompleteRoundResponseCmd : Message
    {
        public CompleteRoundResponseCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            CompleteRoundResponseCmd obj = new CompleteRoundResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
