/*
 * Carries a player id and a card id, set by the constructor or read from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerChestCardCmd : Message
    {
        public PlayerChestCardCmd (int playerId, string cardId)
        {
            this.playerID = playerId;
            this.cardID = cardId;
        }

        public PlayerChestCardCmd ()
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
        /// cardID is taken as a string through Value and playerID as an integer, alongside the
        /// inherited timeout and errorCode.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayerChestCardCmd obj = new PlayerChestCardCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.cardID = N["cardID"].Value;
            obj.playerID = N["playerID"].AsInt; 


            return obj;
        }
    }
}
