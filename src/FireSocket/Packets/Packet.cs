namespace FireSocket.Packets
{
    /// <summary>
    /// A named message as it travels between client and server, with the room it is meant for.
    /// </summary>
    public class Packet
    {
        public Packet ()
        {

        }

        public string name { get; set; }

        public Message message { get; set; }

        public int toRoomID { get; set; }
    }
}
