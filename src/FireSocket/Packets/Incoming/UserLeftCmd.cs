/*
 * Incoming notice with a playerID and a reason string; Deserialize reads both, taking reason as
 * raw text, along with timeout and errorCode.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class UserLeftCmd : Message
    {
        public UserLeftCmd ()
        {

        }

        public int playerID { get; set; }

        public string reason { get; set; }

        new public static Message Deserialize (JSONNode N) {
            UserLeftCmd obj = new UserLeftCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.playerID = N ["playerID"].AsInt;
            obj.reason = N ["reason"].Value;
            return obj;
        }
    }
}
