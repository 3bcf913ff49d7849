/*
 * Outgoing answer to a game invitation: accept gives yes or no, and the string creatorID names the
 * creator of the invited game.
 */
namespace FireSocket.Packets
{
    public class FBInviteGameResponse : OutPacketMessage
    {
        public FBInviteGameResponse ()
        {

        }

        public FBInviteGameResponse (bool accept, string creatorID)
        {
            this.accept = accept;
            this.creatorID = creatorID;
        }

        public bool accept { get; set; }

        public string creatorID { get; set; }
    }
}
