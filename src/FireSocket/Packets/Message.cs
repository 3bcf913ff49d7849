using SimpleLongJSON;

namespace FireSocket.Packets
{
    /// <summary>
    /// Base of every server message. timeout is the delay in ms before the client handles it.
    /// </summary>
    public class Message
    {
        public Message ()
        {

        }

        public int timeout { get; set; }

        public int errorCode { get; set; }

        public string gameType { get; set; }

        public static Message Deserialize (JSONNode N) {
            Message obj = new Message ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
