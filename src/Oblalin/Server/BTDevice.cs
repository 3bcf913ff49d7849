/*
 * Holds the host, connection and channel ids plus the phone name, pawn id and dice id for one
 * connected device. SendQueueItem pairs it with outgoing bytes.
 */
using UnityEngine;

namespace Oblalin
{
    namespace Server
    {

        public class BTDevice
        {
			/// <summary>
			/// ready starts false, and this class never sets it.
			/// </summary>
			public bool ready = false;
            public BTDevice(int hostID,int connectionID, int channelID, 
				string phoneName,string pawnID, string diceID)
            {
 
                this.hostID = hostID;
                this.connectionID = connectionID;
                this.channelID = channelID;
                this.name = phoneName;
                this.pawnID = pawnID;
                this.diceID = diceID;
                
            }
                      
            
            public int hostID { get; set; }
            public int connectionID { get; set; }
            public int channelID { get; set; }
            public string name { get; set; }
            public string pawnID{ get; set; }
            public string diceID{ get; set; }


        }
    }
}
