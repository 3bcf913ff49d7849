/*
 * Incoming money update: Deserialize reads the shared fields and freeParkingMoney, then builds one
 * PlayerMoneyCmd for each entry of the players array.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Every player's money and bankrupt state, plus the money in the free parking pot.
    /// </summary>
    public class UpdateMoneyCmd : Message
    {
        public UpdateMoneyCmd ()
        {

        }

        /// <summary>
        /// Built in code, this leaves timeout and errorCode at 0.
        /// </summary>
        public UpdateMoneyCmd (PlayerMoneyCmd[] players, int freeParkingMoney)
        {
            this.players = players;
            this.freeParkingMoney = freeParkingMoney;
        }

        public PlayerMoneyCmd[] players { get; set; }

        public int freeParkingMoney { get; set; }

        new public static Message Deserialize (JSONNode N) {
            UpdateMoneyCmd obj = new UpdateMoneyCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.freeParkingMoney = N ["freeParkingMoney"].AsInt;

            JSONArray tmpPlayers = N ["players"].AsArray;
            // The code expects players to be an array here; its Count fixes the result length, and
            // the order is kept.
            int countPlayers = tmpPlayers.Count;
            PlayerMoneyCmd[] arrPlayers = new PlayerMoneyCmd[countPlayers];
            for (int i = 0; i < countPlayers; i++) {
                // money is read as a double and cast to float; the bankrupt flag comes from the
                // "bancrpted" key.
                arrPlayers [i] = new PlayerMoneyCmd (tmpPlayers [i] ["playerID"].AsInt, (float)tmpPlayers [i] ["money"].AsDouble, tmpPlayers [i] ["bancrpted"].AsBool);
            }
            obj.players = arrPlayers;

            return obj;
        }
    }
}
