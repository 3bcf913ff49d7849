/*
 * Incoming reply that adds no fields to the base message; Deserialize builds a new instance and
 * copies timeout and errorCode from the node.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OfferTradeRespMessageCmd : Message
    {
        public OfferTradeRespMessageCmd ()
        {

        }

        new public static Message Deserialize (JSONNode N) {
            OfferTradeRespMessageCmd obj = new OfferTradeRespMessageCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            return obj;
        }
    }
}
