/*
 * Reply to a land bid, carrying a land id, timeout and error code. Commands.DeserializeCustom
 * builds it for "bid_land_response".
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class BidLandResponseCmd : Message
    {
        public BidLandResponseCmd(int landID, int timeout = 0)
        {
            this.landID = landID;
            this.timeout = timeout;
        }

        public BidLandResponseCmd()
        {

        }

        public int landID { get; set; }

        /// <summary>
        /// The new modifier hides Message.Deserialize, so callers must name this type to reach it,
        /// as DeserializeCustom's case 20 does. Each field is read from the JSON key of the same
        /// name.
        /// </summary>
        public new static Message Deserialize(JSONNode N)
        {
            var result = new BidLandResponseCmd();
            result.timeout = N["timeout"].AsInt;
            result.errorCode = N["errorCode"].AsInt;
            result.landID = N["landID"].AsInt;
            return result;
        }
    }
}
