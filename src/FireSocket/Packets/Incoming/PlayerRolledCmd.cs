/*
 * Reports one player's roll: the player id, three separate die values, a moveTo target and two
 * flags, moveAlso and hasSomebodyInJail. The object is filled through the constructor or by
 * Deserialize from a JSON node with keys named like the properties.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerRolledCmd : Message
    {

        /// <summary>
        /// timeout and errorCode are not parameters here, so an object built this way keeps
        /// whatever values those inherited members already hold.
        /// </summary>
        public PlayerRolledCmd ( int playerId, int dice1Value, int dice2Value, int dice3Value, int moveTo, bool moveAlso, bool hasSomebodyInJail)
        {
            this.playerID = playerId;
            this.dice1Value = dice1Value;
            this.dice2Value = dice2Value;
            this.dice3Value = dice3Value;
            this.moveTo = moveTo;
            this.moveAlso = moveAlso;
            this.hasSomebodyInJail = hasSomebodyInJail;
        }

        public PlayerRolledCmd ()
        {
            
        }

        public int playerID {
            get;
            set;
        }

        public int dice1Value {
            get;
            set;
        }

        public int dice2Value {
            get;
            set;
        }

        public int dice3Value {
            get;
            set;
        }

        public int moveTo {
            get;
            set;
        }

        public bool moveAlso {
            get;
            set;
        }

        public bool hasSomebodyInJail {
            get;
            set;
        }

        /// <summary>
        /// Each die value is its own integer key. Nothing here sums the dice or checks their range,
        /// so moveTo is taken as sent rather than computed from the dice.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            PlayerRolledCmd obj = new PlayerRolledCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.playerID = N["playerID"].AsInt; 
            obj.dice1Value = N["dice1Value"].AsInt;
            obj.dice2Value = N["dice2Value"].AsInt;
            obj.dice3Value = N["dice3Value"].AsInt;
            obj.moveTo = N["moveTo"].AsInt;
            obj.moveAlso = N["moveAlso"].AsBool;
            obj.hasSomebodyInJail = N["hasSomebodyInJail"].AsBool;

            return obj;
        }
    }
}
