/*
 * Incoming message with a soundID string, a sender id and a cost; Deserialize reads all three plus
 * timeout and errorCode, taking soundID as raw text through Value.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class JokeCmd : Message
    {
        public JokeCmd ()
        {

        }

        public string soundID { get; set; }

        public int sender { get; set; }

        public int cost { get; set; }

        new public static Message Deserialize (JSONNode N) {
            JokeCmd obj = new JokeCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.soundID = N ["soundID"].Value;
            obj.sender = N ["sender"].AsInt;
            obj.cost = N ["cost"].AsInt;
            return obj;
        }
    }
}
