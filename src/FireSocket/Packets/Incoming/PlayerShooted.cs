/*
 * Carries an isAlive flag and a numBullets string as public fields. Both start with defaults and
 * are replaced by the second constructor or by Deserialize.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerShooted : Message
    {		
        /// <summary>
        /// These defaults remain only on objects made with the parameterless constructor and left
        /// unfilled; Deserialize overwrites both fields.
        /// </summary>
        public bool isAlive = true;	
        public string numBullets = "000001";
		
        public PlayerShooted ()
        {

        }

        public PlayerShooted (bool isAlive, string numBullets)
        {
            this.isAlive = isAlive;	
            this.numBullets = numBullets;
        }

        new public static Message Deserialize(JSONNode N){
            PlayerShooted obj = new PlayerShooted();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.isAlive = N["isAlive"].AsBool;	
            obj.numBullets = N["numBullets"].Value;
            return obj;
        }
    }
}
