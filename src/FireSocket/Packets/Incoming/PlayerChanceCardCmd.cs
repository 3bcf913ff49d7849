/*
 * Carries a player id and a card id, set by the constructor or read from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerChanceCardCmd : Message
    {
        public PlayerChanceCardCmd (int playerId, string cardId)
        {
            this.playerID = playerId;
            this.cardID = cardId;
        }

        public PlayerChanceCardCmd ()
        {

        }

        public int playerID {
            get;
            set;
        }

        public string cardID {
            get;
            set;
        }

        /// <summary>
        /// cardID is read as a string through Value, while playerID is read as an integer. The two
        /// reads are independent, so their order has no effect.
        /// </summary>
        new public static Message Deserialize (JSONNode N) {
            PlayerChanceCardCmd obj = new PlayerChanceCardCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.cardID = N ["cardID"].Value;
            obj.playerID = N ["playerID"].AsInt; 

            return obj;
        }
    }
}
