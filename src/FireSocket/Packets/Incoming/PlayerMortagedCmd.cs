/*
 * Carries a player id, a land id and a mortaging flag, set by the constructor or read from a JSON
 * node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerMortagedCmd : Message
    {
        public PlayerMortagedCmd ( int playerId, int landId, bool mortaging )
        {
            this.playerID = playerId;
            this.landID = landId;
            this.mortaging = mortaging;
        }

        public PlayerMortagedCmd ()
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

        public bool mortaging {
            get;
            set;
        }

        /// <summary>
        /// The two ids are read as integers and mortaging as a boolean. The inherited timeout and
        /// errorCode are read first, from their own keys.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayerMortagedCmd obj = new PlayerMortagedCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.playerID = N["playerID"].AsInt; 
            obj.landID = N["landID"].AsInt; 
            obj.mortaging = N["mortaging"].AsBool;



            return obj;
        }
    }
}
