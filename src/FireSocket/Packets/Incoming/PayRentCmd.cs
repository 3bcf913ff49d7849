/*
 * Describes one rent payment on a land: the land id, a winner and a loser player id, the rent
 * amount and an isOlympic flag. Values come from the constructor or from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PayRentCmd : Message
    {
        /// <summary>
        /// timeout is optional and defaults to 0. errorCode is not a parameter, so only Deserialize
        /// sets it on this type.
        /// </summary>
        public PayRentCmd ( int landId, int winnerId, int loserId, int rent, bool isOlympic, int timeout = 0 )
        {
            this.landID = landId;
            this.winnerID = winnerId;
            this.loserID = loserId;
            this.rent = rent;
            this.timeout = timeout;
            this.isOlympic = isOlympic;
        }

        public PayRentCmd ()
        {
            
        }

        public int landID {
            get;
            set;
        }

        public int winnerID {
            get;
            set;
        }

        public int loserID {
            get;
            set;
        }

        public int rent {
            get;
            set;
        }
        public bool isOlympic {
            get;
            set;
        }
        /// <summary>
        /// Reads the same values the constructor takes, plus errorCode. winnerID and loserID come
        /// from keys of the same names, and isOlympic is read with AsBool.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PayRentCmd obj = new PayRentCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.landID = N["landID"].AsInt; 
            obj.winnerID = N["winnerID"].AsInt; 
            obj.loserID = N["loserID"].AsInt; 
            obj.rent = N["rent"].AsInt; 
            obj.isOlympic = N["isOlympic"].AsBool;

            return obj;
        }
    }
}
