/*
 * Incoming notice of the player who abandoned a game, given as a string id and a nickname.
 * Deserialize reads both as text after timeout and errorCode, and no constructor takes them, so
 * otherwise they are set only through their setters.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class FBGameAbortedCmd : Message
    {
        public FBGameAbortedCmd ()
        {

        }

        public string abandonerID { get; set; }

        public string abandonerNickname { get; set; }

        new public static Message Deserialize (JSONNode N) {
            FBGameAbortedCmd obj = new FBGameAbortedCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.abandonerID = N ["abandonerID"].Value;
            obj.abandonerNickname = N ["abandonerNickname"].Value;
            return obj;
        }
    }
}
