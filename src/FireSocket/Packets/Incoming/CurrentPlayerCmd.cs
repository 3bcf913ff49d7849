/*
 * Incoming turn notice that holds four values and is built either by Deserialize from a parsed
 * JSON node or through the full constructor. clone copies all four values, plus timeout and
 * errorCode, into a separate object, so changing the copy leaves the original untouched.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Whose turn it is, whether that player may roll, and their jail state.
    /// </summary>
    public class CurrentPlayerCmd : Message
    {
        public CurrentPlayerCmd ()
        {

        }

        public CurrentPlayerCmd (int currentPlayerID, bool enableRoll, bool inJail, bool hasJailCard)
        {
            this.currentPlayerID = currentPlayerID;
            this.enableRoll = enableRoll;
            this.inJail = inJail;
            this.hasJailCard = hasJailCard;
        }

        public int currentPlayerID { get; set; }

        public bool enableRoll { get; set; }

        public bool inJail { get; set; }

        public bool hasJailCard { get; set; }

        public CurrentPlayerCmd clone () {
            // The constructor does not set timeout or errorCode, so the two lines after it copy
            // them across.
            CurrentPlayerCmd cmd = new CurrentPlayerCmd (this.currentPlayerID, this.enableRoll, this.inJail, this.hasJailCard);
            cmd.timeout = this.timeout;
            cmd.errorCode = this.errorCode;
            return cmd;
        }

        /// <summary>
        /// Each field is looked up by its key, so the JSON may list the fields in any order.
        /// </summary>
        new public static Message Deserialize (JSONNode N) {
            CurrentPlayerCmd obj = new CurrentPlayerCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.currentPlayerID = N ["currentPlayerID"].AsInt;
            obj.enableRoll = N ["enableRoll"].AsBool;
            obj.inJail = N ["inJail"].AsBool;
            obj.hasJailCard = N ["hasJailCard"].AsBool;
            return obj;
        }
    }
}
