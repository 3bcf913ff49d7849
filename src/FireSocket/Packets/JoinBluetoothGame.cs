namespace FireSocket.Packets
{
    /// <summary>
    /// A device asking the host to join, with its player name and chosen pawn and dice.
    /// </summary>
    public class JoinBluetoothGame : OutPacketMessage
    {
        public JoinBluetoothGame ()
        {

        }

        public JoinBluetoothGame (string name, string pawnID, string diceID)
        {
            this.name = name;
            this.pawnID = pawnID;
            this.diceID = diceID;
        }

        public string name { get; set; }

        public string pawnID { get; set; }

        public string diceID { get; set; }
    }
}
