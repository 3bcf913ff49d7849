/*
 * Carries two integers, index and percentage, as public fields. The second constructor stores its
 * randIndex and perc arguments in them, and Deserialize reads them from the "index" and
 * "percentage" keys.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
	public class PlayerWheeled : Message
	{
        public int index;
        public int percentage;

		public PlayerWheeled () 
		{
        }

        public PlayerWheeled ( int randIndex, int perc) 
		{
            this.index = randIndex;
            this.percentage = perc;
		}

		new public static Message Deserialize(JSONNode N){
            PlayerWheeled obj = new PlayerWheeled();
			obj.timeout = N["timeout"].AsInt;
			obj.errorCode = N["errorCode"].AsInt;
            obj.index = N["index"].AsInt;  
            obj.percentage = N["percentage"].AsInt;            
            return obj;
		}
	}
}
