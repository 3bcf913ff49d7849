/*
 * Outgoing packet describing the local player: identity fields such as nickname, id, externalID
 * and avatar, plus eloPoints, credits, xp and vip, and client details version, os and lang.
 */
namespace FireSocket.Packets
{
    public class NewPlayer : OutPacketMessage
    {
        public NewPlayer ()
        {

        }

        /// <summary>
        /// Arguments are assigned in the order given and several string parameters sit side by
        /// side, so passing them out of order compiles but swaps the values.
        /// </summary>
        public NewPlayer (string nickname, int id, string avatar, int eloPoints, string externalID, string gender, string version, int credits, string os, string lang, bool vip, int xp)
        {
            this.nickname = nickname;
            this.id = id;
            this.avatar = avatar;
            this.eloPoints = eloPoints;
            this.externalID = externalID;
            this.gender = gender;
            this.version = version;
            this.credits = credits;
            this.os = os;
            this.lang = lang;
            this.vip = vip;
            this.xp = xp;
        }

        public string nickname { get; set; }

        public int id { get; set; }

        public string avatar { get; set; }

        public int eloPoints { get; set; }

        public string externalID { get; set; }

        public string gender { get; set; }

        public string version { get; set; }

        public int credits { get; set; }

        public string os { get; set; }

        public string lang { get; set; }

        public bool vip { get; set; }

        public int xp { get; set; }
    }
}
