using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Moves playerID's pawn to the board index landID; isJail when the move sends it to jail.
    /// timeout defaults to 0 when it is not passed.
    /// </summary>
    public class GoToLandCmd : Message
    {
        public GoToLandCmd ()
        {

        }

        public GoToLandCmd (int playerID, int landID, bool isJail = false, int timeout = 0)
        {
            this.playerID = playerID;
            this.landID = landID;
            this.isJail = isJail;
            this.timeout = timeout;
        }

        public int playerID { get; set; }

        public int landID { get; set; }

        public bool isJail { get; set; }

        new public static Message Deserialize (JSONNode N) {
            GoToLandCmd obj = new GoToLandCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.playerID = N ["playerID"].AsInt;
            obj.landID = N ["landID"].AsInt;
            obj.isJail = N ["isJail"].AsBool;
            return obj;
        }
    }
}
