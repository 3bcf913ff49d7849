/*
 * Outgoing dice choice, sent as a diceIndex number rather than a dice id string.
 */
namespace FireSocket.Packets
{
    public class ChooseDiceRequestCmd : OutPacketMessage
    {
        public ChooseDiceRequestCmd ()
        {

        }

        public ChooseDiceRequestCmd (int diceIndex)
        {
            this.diceIndex = diceIndex;
        }

        public int diceIndex { get; set; }
    }
}
