/*
 * Holds a single numeric participant id; unlike the packets here, it declares no base class.
 */
namespace FireSocket.Packets
{
    public class FBParticipant
    {
        public FBParticipant ()
        {

        }

        public FBParticipant (long id)
        {
            this.id = id;
        }

        public long id { get; set; }
    }
}
