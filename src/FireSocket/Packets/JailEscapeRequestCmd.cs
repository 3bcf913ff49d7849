namespace FireSocket.Packets
{
    /// <summary>
    /// type is "pay" or "card".
    /// </summary>
    public class JailEscapeRequestCmd : OutPacketMessage
    {
        public JailEscapeRequestCmd ()
        {

        }

        public JailEscapeRequestCmd (string type)
        {
            this.type = type;
        }

        public string type { get; set; }
    }
}
