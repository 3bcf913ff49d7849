/*
 * Incoming message carrying a log string; Deserialize takes it as raw text through Value and also
 * copies timeout and errorCode from the node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class RoomLogMessage : Message
    {
        public RoomLogMessage ()
        {

        }

        public string log { get; set; }

        new public static Message Deserialize (JSONNode N) {
            RoomLogMessage obj = new RoomLogMessage ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.log = N ["log"].Value;
            return obj;
        }
    }
}
