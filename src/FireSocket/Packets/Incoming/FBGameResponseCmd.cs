/*
 * Incoming message naming a game's creator by string id and nickname. No constructor takes these
 * values, so Deserialize reads them as text after timeout and errorCode, or the setters fill them.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class FBGameResponseCmd : Message
    {
        public FBGameResponseCmd ()
        {

        }

        public string creatorID { get; set; }

        public string creatorNickname { get; set; }

        new public static Message Deserialize (JSONNode N) {
            FBGameResponseCmd obj = new FBGameResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.creatorID = N ["creatorID"].Value;
            obj.creatorNickname = N ["creatorNickname"].Value;
            return obj;
        }
    }
}
