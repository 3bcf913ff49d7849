/*
 * Incoming message with no fields of its own; Deserialize keeps only timeout and errorCode from
 * the JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ChunkCmd : Message
    {
        public ChunkCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            ChunkCmd obj = new ChunkCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
