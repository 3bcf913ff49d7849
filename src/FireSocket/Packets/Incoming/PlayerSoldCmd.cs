/*
 * Carries one player id, set by the constructor or read from the "playerID" key of a JSON node
 * with the inherited timeout and errorCode.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerSoldCmd : Message
    {
        public PlayerSoldCmd ( int playerId )
        {
            this.playerID = playerId;
        }

        public PlayerSoldCmd ()
        {
            
        }

        public int playerID {
            get;
            set;
        }

        new public static Message Deserialize(JSONNode N){
            PlayerSoldCmd obj = new PlayerSoldCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.playerID = N["playerID"].AsInt; 

            return obj;
        }
    }
}
