/*
 * Incoming message naming one player by playerID; Deserialize reads it along with timeout and
 * errorCode.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class ImmunityCmd : Message
    {
        public ImmunityCmd ()
        {

        }

        /// <summary>
        /// Sets only playerID, so timeout and errorCode stay 0 when built this way.
        /// </summary>
        public ImmunityCmd (int playerID)
        {
            this.playerID = playerID;
        }

        public int playerID { get; set; }

        new public static Message Deserialize (JSONNode N) {
            ImmunityCmd obj = new ImmunityCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.playerID = N ["playerID"].AsInt;
            return obj;
        }
    }
}
