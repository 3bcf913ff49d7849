/*
 * Holds an accept flag and two player ids, the offerer and the offered player, set by the
 * constructor or read from a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OfferOthersCmd : Message
    {
        public OfferOthersCmd (bool accept, int offererId, int offeredId)
        {
            this.accept = accept;
            this.offererID = offererId;
            this.offeredID = offeredId;
        }
        
        public OfferOthersCmd ()
        {
            
        }

        public bool accept {
            get;
            set;
        }

        public int offererID {
            get;
            set;
        }

        public int offeredID {
            get;
            set;
        }

        /// <summary>
        /// Reads the inherited timeout and errorCode first, then the flag with AsBool and the two
        /// ids from the "offererID" and "offeredID" keys, which match the property names exactly.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            OfferOthersCmd obj = new OfferOthersCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.accept = N["accept"].AsBool; 
            obj.offererID = N["offererID"].AsInt; 
            obj.offeredID = N["offeredID"].AsInt; 


            return obj;
        }
    }
}
