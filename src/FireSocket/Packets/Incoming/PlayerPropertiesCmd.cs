/*
 * Pairs a playerID with that player's PropertyCmd array; Deserialize builds it from one JSON node,
 * and clone makes an independent copy through PropertyCmd's helpers.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// The properties owned by one player. It is not a Message.
    /// </summary>
    public class PlayerPropertiesCmd
    {
        public PlayerPropertiesCmd ()
        {

        }

        public PlayerPropertiesCmd (int playerID, PropertyCmd[] properties)
        {
            this.playerID = playerID;
            this.properties = properties;
        }

        public int playerID { get; set; }

        public PropertyCmd[] properties { get; set; }

        /// <summary>
        /// Deep copy: every PropertyCmd is cloned, and a null properties array stays null.
        /// </summary>
        public PlayerPropertiesCmd clone () {
            return new PlayerPropertiesCmd (this.playerID, PropertyCmd.cloneProperties (this.properties));
        }

        /// <summary>
        /// properties are read with deserializeProperties, which keeps the JSON order.
        /// </summary>
        public static PlayerPropertiesCmd Deserialize (JSONNode N) {
            return new PlayerPropertiesCmd (N ["playerID"].AsInt, PropertyCmd.deserializeProperties (N ["properties"].AsArray));
        }
    }
}
