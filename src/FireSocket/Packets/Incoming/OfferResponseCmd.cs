/*
 * Holds an accept flag and one player id, filled either through the constructor or from a JSON
 * node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OfferResponseCmd : Message
    {
        public OfferResponseCmd (bool accept, int playerId)
        {
            this.accept = accept;
            this.playerID = playerId;
        }
        
        public OfferResponseCmd ()
        {
            
        }

        public bool accept {
            get;
            set;
        }

        public int playerID {
            get;
            set;
        }

        /// <summary>
        /// Reads the inherited timeout and errorCode, then accept as a boolean and playerID as an
        /// integer; no other keys are consulted.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            OfferResponseCmd obj = new OfferResponseCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.accept = N["accept"].AsBool; 
            obj.playerID = N["playerID"].AsInt; 


            return obj;
        }
    }
}
