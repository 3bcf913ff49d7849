/*
 * Outgoing packet carrying one soundID; the incoming JokeCmd also has a soundID, with a sender and
 * a cost.
 */
namespace FireSocket.Packets
{
    public class JokeRequestCmd : OutPacketMessage
    {
        public JokeRequestCmd ()
        {

        }

        public JokeRequestCmd (string soundID)
        {
            this.soundID = soundID;
        }

        public string soundID { get; set; }
    }
}
