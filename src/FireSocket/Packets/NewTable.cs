/*
 * Outgoing request to create a table with a gameType, a player count, a password string and
 * NewTableCustomData options; the full constructor sets all four.
 */
namespace FireSocket.Packets
{
    public class NewTable : OutPacketMessage
    {
        public NewTable ()
        {

        }

        public NewTable (string gameType, int numPlayers, string password, NewTableCustomData customData)
        {
            this.gameType = gameType;
            this.numPlayers = numPlayers;
            this.password = password;
            this.customData = customData;
        }

        public string gameType { get; set; }

        public int numPlayers { get; set; }

        public string password { get; set; }

        public NewTableCustomData customData { get; set; }
    }
}
