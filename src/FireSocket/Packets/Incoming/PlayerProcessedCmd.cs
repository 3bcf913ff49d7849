/*
 * Incoming message that adds nothing to the base; Deserialize builds an instance and copies
 * timeout and errorCode from the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerProcessedCmd : Message
    {
        public PlayerProcessedCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            PlayerProcessedCmd obj = new PlayerProcessedCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
