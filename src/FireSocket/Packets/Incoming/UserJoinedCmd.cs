/*
 * Incoming notice naming a player by playerID; Deserialize reads it with timeout and errorCode
 * from one JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class UserJoinedCmd : Message
    {
        public UserJoinedCmd ()
        {

        }

        public int playerID { get; set; }

        new public static Message Deserialize (JSONNode N) {
            UserJoinedCmd obj = new UserJoinedCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.playerID = N ["playerID"].AsInt;
            return obj;
        }
    }
}
