/*
 * Incoming message for a game start: Deserialize copies timeout and errorCode, plus gameType into
 * the base property and roomID, from one JSON node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class GameStartingCmd : Message
    {
        public GameStartingCmd ()
        {

        }

        public int roomID { get; set; }

        new public static Message Deserialize (JSONNode N) {
            GameStartingCmd obj = new GameStartingCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.gameType = N ["gameType"].Value;
            obj.roomID = N ["roomID"].AsInt;
            return obj;
        }
    }
}
