/*
 * Built either by Deserialize from parsed JSON or by the constructor from arrays. clone makes a
 * deep copy, so the copy's arrays can be changed without touching the original's.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// The end of the game: players in the order they went out, and per-player statistics in the
    /// same order as gameOverOrder.
    /// </summary>
    public class GameOverCmd : Message
    {
        public GameOverCmd ()
        {

        }

        /// <summary>
        /// The constructor stores the arrays it is given rather than copies, so the caller and the
        /// command share them; clone is the method that copies.
        /// </summary>
        public GameOverCmd (int[] gameOverOrder, int[] moneys, int[] worths, int[] doublesrolled, int[] jailvisits,
                            int[] rentspaid, int[] rentsreceived, int playTimeSecs)
        {
            this.gameOverOrder = gameOverOrder;
            this.moneys = moneys;
            this.worths = worths;
            this.doublesrolled = doublesrolled;
            this.jailvisits = jailvisits;
            this.rentspaid = rentspaid;
            this.rentsreceived = rentsreceived;
            this.playTimeSecs = playTimeSecs;
        }

        public int[] gameOverOrder { get; set; }

        public int[] moneys { get; set; }

        public int[] worths { get; set; }

        public int[] doublesrolled { get; set; }

        public int[] jailvisits { get; set; }

        public int[] rentspaid { get; set; }

        public int[] rentsreceived { get; set; }

        public int playTimeSecs { get; set; }

        public GameOverCmd clone () {
            // Each array goes through copy, so a null array stays null instead of throwing.
            GameOverCmd cmd = new GameOverCmd (copy (this.gameOverOrder), copy (this.moneys), copy (this.worths), copy (this.doublesrolled),
                                               copy (this.jailvisits), copy (this.rentspaid), copy (this.rentsreceived), this.playTimeSecs);
            // timeout and errorCode are not constructor arguments, so they are copied separately
            // afterwards.
            cmd.timeout = this.timeout;
            cmd.errorCode = this.errorCode;
            return cmd;
        }

        private static int[] copy (int[] arr) {
            // Clone makes a shallow copy, which for int elements amounts to a full one.
            return arr == null ? null : (int[])arr.Clone ();
        }

        private static int[] readInts (JSONNode N) {
            // The length comes from the JSON array itself; for example, a three-element array
            // gives int[3], whatever the other arrays hold.
            JSONArray tmp = N.AsArray;
            int count = tmp.Count;
            int[] arr = new int[count];
            for (int i = 0; i < count; i++) {
                arr [i] = tmp [i].AsInt;
            }
            return arr;
        }

        new public static Message Deserialize (JSONNode N) {
            GameOverCmd obj = new GameOverCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.gameOverOrder = readInts (N ["gameOverOrder"]);
            obj.moneys = readInts (N ["moneys"]);
            obj.worths = readInts (N ["worths"]);
            obj.doublesrolled = readInts (N ["doublesrolled"]);
            obj.jailvisits = readInts (N ["jailvisits"]);
            obj.rentspaid = readInts (N ["rentspaid"]);
            obj.rentsreceived = readInts (N ["rentsreceived"]);
            // playTimeSecs is a single number rather than an array, so it is read directly and not
            // through readInts.
            obj.playTimeSecs = N ["playTimeSecs"].AsInt;
            return obj;
        }
    }
}
