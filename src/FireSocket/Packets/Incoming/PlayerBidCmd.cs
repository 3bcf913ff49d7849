/*
 * Reports a bid on a land: the land id, the bid amount, a player id, a current bidder id and a
 * first-bid flag. It is built through the constructor or from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBidCmd : Message
    {
        /// <summary>
        /// isFirstBid is optional and defaults to false, so callers can omit it when the bid is not
        /// the first.
        /// </summary>
        public PlayerBidCmd ( int landId, int bid, int playerId , int currentBidderId, bool isFirstBid = false)
        {
            this.landID = landId;
            this.bid = bid;
            this.playerID = playerId;
            this.currentBidderID = currentBidderId;
            this.isFirstBid = isFirstBid;
        }

        public PlayerBidCmd ()
        {
            
        }

        public int landID {
            get;
            set;
        }

        public int bid {
            get;
            set;
        }

        public int playerID {
            get;
            set;
        }
        public int currentBidderID {
            get;
            set;
        }
        public bool isFirstBid {
            get;
            set;
        }

        /// <summary>
        /// All seven values, including the inherited timeout and errorCode, are read from keys
        /// named like the properties. Only isFirstBid uses AsBool.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayerBidCmd obj = new PlayerBidCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.landID = N["landID"].AsInt; 
            obj.bid = N["bid"].AsInt; 
            obj.playerID = N["playerID"].AsInt; 
            obj.currentBidderID = N["currentBidderID"].AsInt;
            obj.isFirstBid = N["isFirstBid"].AsBool;


            return obj;
        }
    }
}
