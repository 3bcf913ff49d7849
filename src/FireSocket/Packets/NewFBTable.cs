/*
 * Outgoing request holding a participant array, a gameType string and NewFBTableCustomData
 * options; the full constructor sets all three, and the parameterless one leaves them null.
 */
namespace FireSocket.Packets
{
    public class NewFBTable : OutPacketMessage
    {
        public NewFBTable ()
        {

        }

        public NewFBTable (FBParticipant[] participants, string gameType, NewFBTableCustomData customData)
        {
            this.participants = participants;
            this.gameType = gameType;
            this.customData = customData;
        }

        public FBParticipant[] participants { get; set; }

        public string gameType { get; set; }

        public NewFBTableCustomData customData { get; set; }
    }
}
