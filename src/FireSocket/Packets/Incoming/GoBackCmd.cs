/*
 * Incoming move command: Deserialize reads timeout, errorCode, playerID, landID and steps from one
 * JSON node into a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Moves playerID's pawn back by steps squares, to the board index landID.
    /// </summary>
    public class GoBackCmd : Message
    {
        /// <summary>
        /// Parameterless form used by Deserialize, which then sets each property.
        /// </summary>
        public GoBackCmd ()
        {

        }

        /// <summary>
        /// Builds the command in code rather than from JSON; errorCode is not set here and keeps
        /// its default of 0.
        /// </summary>
        public GoBackCmd (int playerID, int landID, int steps, int timeout)
        {
            this.playerID = playerID;
            this.landID = landID;
            this.steps = steps;
            this.timeout = timeout;
        }

        public int playerID { get; set; }

        public int landID { get; set; }

        public int steps { get; set; }

        new public static Message Deserialize (JSONNode N) {
            GoBackCmd obj = new GoBackCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.playerID = N ["playerID"].AsInt;
            obj.landID = N ["landID"].AsInt;
            obj.steps = N ["steps"].AsInt;
            return obj;
        }
    }
}
