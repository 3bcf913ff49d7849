/*
 * Carries one player id, set by the constructor or read from the "playerID" key of a JSON node
 * together with the inherited timeout and errorCode.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBuiltCmd : Message
    {
        public PlayerBuiltCmd ( int playerId )
        {
            this.playerID = playerId;
        }

        public PlayerBuiltCmd ()
        {
            
        }

        public int playerID {
            get;
            set;
        }

        new public static Message Deserialize(JSONNode N){
            PlayerBuiltCmd obj = new PlayerBuiltCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.playerID = N["playerID"].AsInt; 

            return obj;
        }
    }
}
