namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// One friend's online status: 2 online, 1 busy, anything else offline. It is not a Message.
    /// </summary>
    public class FriendObjectCmd
    {
        public FriendObjectCmd ()
        {

        }

        public FriendObjectCmd (long id, int online)
        {
            this.id = id;
            this.online = online;
        }

        public long id { get; set; }

        public int online { get; set; }
    }
}
