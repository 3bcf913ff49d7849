using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// The turn may end now. canEnd is false while the player's money is negative.
    /// </summary>
    public class FinishTurnCmd : Message
    {
        public FinishTurnCmd ()
        {

        }

        public FinishTurnCmd (bool canEnd)
        {
            this.canEnd = canEnd;
        }

        public bool canEnd { get; set; }

        new public static Message Deserialize (JSONNode N) {
            FinishTurnCmd obj = new FinishTurnCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.canEnd = N ["canEnd"].AsBool;
            return obj;
        }
    }
}
