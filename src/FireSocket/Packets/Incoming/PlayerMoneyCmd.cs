/*
 * Plain holder for a player id, a float money amount and a bancrpted flag. It does not derive from
 * Message and has no Deserialize, so it is filled only through its constructor or its property
 * setters.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerMoneyCmd
    {
        public PlayerMoneyCmd (int playerID, float money, bool bancrpted)
        {
            this.playerID = playerID;
            this.money = money;
            this.bancrpted = bancrpted;
        }
        
        public PlayerMoneyCmd ()
        {
            
        }

        public int playerID {
            get;
            set;
        }

        public float money {
            get;
            set;
        }

        public bool bancrpted {
            get;
            set;
        }
    }
}
