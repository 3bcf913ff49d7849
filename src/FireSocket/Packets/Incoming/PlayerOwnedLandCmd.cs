/*
 * Records that a player owns a land, together with a price, filled through the constructor or from
 * a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerOwnedLandCmd : Message
    {
        public PlayerOwnedLandCmd ( int playerId, int landId, int price )
        {
            this.playerID = playerId;
            this.landID = landId;
            this.price = price;
        }

        public PlayerOwnedLandCmd ()
        {
            
        }

        public int playerID {
            get;
            set;
        }

        public int landID {
            get;
            set;
        }

        public int price {
            get;
            set;
        }

        /// <summary>
        /// landID is read before playerID here, the reverse of the constructor's parameter order.
        /// Each key is looked up by name, so the order of the reads does not change the result.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayerOwnedLandCmd obj = new PlayerOwnedLandCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.landID = N["landID"].AsInt; 
            obj.playerID = N["playerID"].AsInt; 
            obj.price = N["price"].AsInt;


            return obj;
        }
    }
}
