/*
 * Incoming reply reporting a roomID and whether the game isStarting; Deserialize reads both, with
 * timeout and errorCode, from the same JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class NewTableResponseCmd : Message
    {
        public NewTableResponseCmd ()
        {

        }

        public bool isStarting { get; set; }

        public int roomID { get; set; }

        new public static Message Deserialize (JSONNode N) {
            NewTableResponseCmd obj = new NewTableResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.isStarting = N ["isStarting"].AsBool;
            obj.roomID = N ["roomID"].AsInt;
            return obj;
        }
    }
}
