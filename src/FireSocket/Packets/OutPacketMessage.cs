namespace FireSocket.Packets
{
    /// <summary>
    /// Base of every request the client sends to a server.
    /// </summary>
    public class OutPacketMessage
    {
        public OutPacketMessage ()
        {

        }
    }
}
