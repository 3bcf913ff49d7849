/*
 * Table options for a new game: the starting money and five on/off rules. They are settable
 * properties, so an instance can be built empty and filled later, or given all six values at once.
 * Unlike the request types beside it, it does not derive from OutPacketMessage.
 */
namespace FireSocket.Packets
{
    public class NewTableCustomData
    {
        public NewTableCustomData ()
        {

        }

        public NewTableCustomData (int startMoney, bool rentInJail, bool fastGame, bool preboughtLands, bool parkingPays, bool speedDice)
        {
            this.startMoney = startMoney;
            this.rentInJail = rentInJail;
            this.fastGame = fastGame;
            this.preboughtLands = preboughtLands;
            this.parkingPays = parkingPays;
            this.speedDice = speedDice;
        }

        public int startMoney { get; set; }

        public bool rentInJail { get; set; }

        public bool fastGame { get; set; }

        public bool preboughtLands { get; set; }

        public bool parkingPays { get; set; }

        public bool speedDice { get; set; }
    }
}
