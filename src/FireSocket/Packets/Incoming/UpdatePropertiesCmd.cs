/*
 * Incoming board snapshot: Deserialize rebuilds each player's PlayerPropertiesCmd and the bank's
 * PropertyCmd array from JSON, and clone copies the whole tree so the copy shares no arrays or
 * property objects with the original.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// Every property on the board: those owned by each player, and the bank's.
    /// </summary>
    public class UpdatePropertiesCmd : Message
    {
        public UpdatePropertiesCmd ()
        {

        }

        /// <summary>
        /// Stores both arrays as given; timeout and errorCode stay 0.
        /// </summary>
        public UpdatePropertiesCmd (PlayerPropertiesCmd[] players, PropertyCmd[] bankProperties)
        {
            this.players = players;
            this.bankProperties = bankProperties;
        }

        public PlayerPropertiesCmd[] players { get; set; }

        public PropertyCmd[] bankProperties { get; set; }

        /// <summary>
        /// Deep copy, so later changes on the server do not reach a message already sent.
        /// </summary>
        public UpdatePropertiesCmd clone () {
            // A null players array stays null; otherwise each entry is cloned, which in turn
            // clones its own properties.
            PlayerPropertiesCmd[] clonePlayers = null;
            if (this.players != null) {
                clonePlayers = new PlayerPropertiesCmd[this.players.Length];
                for (int i = 0; i < this.players.Length; i++) {
                    clonePlayers [i] = this.players [i].clone ();
                }
            }
            // bankProperties goes through cloneProperties, so it is deep-copied too, or stays
            // null.
            UpdatePropertiesCmd cmd = new UpdatePropertiesCmd (clonePlayers, PropertyCmd.cloneProperties (this.bankProperties));
            // The constructor takes only the arrays, so the base fields are copied by hand here.
            cmd.timeout = this.timeout;
            cmd.errorCode = this.errorCode;
            return cmd;
        }

        new public static Message Deserialize (JSONNode N) {
            UpdatePropertiesCmd obj = new UpdatePropertiesCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;

            // Players are deserialized in array order; two entries give a two-element result, each
            // with its own property list.
            JSONArray tmpPlayers = N ["players"].AsArray;
            int countPlayers = tmpPlayers.Count;
            PlayerPropertiesCmd[] arrPlayers = new PlayerPropertiesCmd[countPlayers];
            for (int i = 0; i < countPlayers; i++) {
                arrPlayers [i] = PlayerPropertiesCmd.Deserialize (tmpPlayers [i]);
            }
            obj.players = arrPlayers;
            obj.bankProperties = PropertyCmd.deserializeProperties (N ["bankProperties"].AsArray);

            return obj;
        }
    }
}
