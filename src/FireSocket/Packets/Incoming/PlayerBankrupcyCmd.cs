/*
 * Carries the id of one player, read from the "playerID" key of a JSON node along with the
 * inherited timeout and errorCode.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerBankrupcyCmd : Message
    {
        public PlayerBankrupcyCmd ()
        {
        }

        public PlayerBankrupcyCmd ( int playerId )
        {
            this.playerID = playerId;
        }

        public int playerID {
            get;
            set;
        }

        new public static Message Deserialize(JSONNode N){
            PlayerBankrupcyCmd obj = new PlayerBankrupcyCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.playerID = N["playerID"].AsInt; 


            return obj;
        }
    }
}
