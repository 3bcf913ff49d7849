/*
 * Outgoing request that carries an array of long friend ids in ids.
 */
namespace FireSocket.Packets
{
    public class GetOnlineFacebookFriends : OutPacketMessage
    {
        public GetOnlineFacebookFriends ()
        {

        }

        public GetOnlineFacebookFriends (long[] ids)
        {
            this.ids = ids;
        }

        public long[] ids { get; set; }
    }
}
