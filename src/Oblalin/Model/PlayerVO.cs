/*
 * Per-player data: identity and profile fields plus game state such as money, position, turn,
 * pawn, dice, trade amount and immunity flags. ModelLocator holds instances in its player and
 * currentPlayer fields.
 */
namespace Oblalin.Model
{
    public class PlayerVO
    {
        public int playerID;

        public string avatar = string.Empty;

        public int rank;

        public string username = string.Empty;

        public int lanPoints;

        public bool vip;

        public string gender = string.Empty;

        public string externalID = string.Empty;

        public bool informationCollected;

        public bool hasJailCard;

        public int money;

        public bool hasTurn;

        public int remainingSecs;

        public int placeIndex;

        public bool isOnline;

        public string clientType = string.Empty;

        public string viewID = string.Empty;

        public string pawnID = string.Empty;

        public string diceID = string.Empty;

        public string colorID = string.Empty;

        public int tradeMoney;

        public bool bancrpted;

        public bool hasImmunity;

        public bool immunityActive;

        public string timeString = "0:00";

        public string language = string.Empty;

        public PlayerVO()
        {

        }

        public void setMoney(int money)
        {
            this.money = money;
        }

        /// <summary>
        /// Clears only identity and profile fields; money, turn, position, gender, pawn and the
        /// other game state keep their values.
        /// </summary>
        public void reset()
        {
            this.playerID         = 0;
            this.avatar           = string.Empty;
            this.rank             = 0;
            this.username         = string.Empty;
            this.lanPoints        = 0;
            this.vip              = false;
            this.externalID       = string.Empty;
            this.informationCollected = false;
        }

        
        public void clearTurn()
        {
            this.hasTurn = false;
        }

        /// <summary>
        /// Every path leaves hasTurn true. timeToThink is not read, and the single-player or
        /// Bluetooth branch returns with the same state as the other path.
        /// </summary>
        public void setTurn( int timeToThink, bool isSinglePlayer, bool isBluetooth )
        {
            this.clearTurn();

            if (isSinglePlayer || isBluetooth)
            {
                this.hasTurn = true;
                return;
            }

            this.hasTurn = true;
        }
    }
}
