/*
 * Plain holder for NewFBTable's options: startMoney and four boolean rule flags. Unlike the packet
 * classes around it, it does not derive from OutPacketMessage, and the parameterless constructor
 * leaves every flag false and startMoney 0.
 */
namespace FireSocket.Packets
{
    public class NewFBTableCustomData
    {
        public NewFBTableCustomData ()
        {

        }

        public NewFBTableCustomData (int startMoney, bool rentInJail, bool fastGame, bool preboughtLands, bool speedDice)
        {
            this.startMoney = startMoney;
            this.rentInJail = rentInJail;
            this.fastGame = fastGame;
            this.preboughtLands = preboughtLands;
            this.speedDice = speedDice;
        }

        public int startMoney { get; set; }

        public bool rentInJail { get; set; }

        public bool fastGame { get; set; }

        public bool preboughtLands { get; set; }

        public bool speedDice { get; set; }
    }
}
