/*
 * Records a completed trade between an offerer and an offered player: each side's payment and the
 * list of integer ids each side gives. Deserialize fills it from a JSON node, converting the two
 * arrays into new int arrays. clone makes a copy that shares no array with the original.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class TradeOverCmd : Message
    {
        /// <summary>
        /// Both give arrays are stored by reference, so later changes the caller makes to them are
        /// seen through this object.
        /// </summary>
        public TradeOverCmd (int offererId, int offeredId, int offererPay, int offeredPay, int[] offererGive, int[] offeredGive)
        {
            this.offererID = offererId;
            this.offeredID = offeredId;
            this.offererPay = offererPay;
            this.offeredPay = offeredPay;
            this.offererGive = offererGive;
            this.offeredGive = offeredGive;
        }
        
        public TradeOverCmd ()
        {
            
        }

        public int offererID {
            get;
            set;
        }

        public int offeredID {
            get;
            set;
        }

        public int offererPay {
            get;
            set;
        }

        public int offeredPay {
            get;
            set;
        }

        public int[] offererGive {
            get;
            set;
        }

        public int[] offeredGive {
            get;
            set;
        }

        /// <summary>
        /// Each give list is copied element by element. A null list stays null in the copy, and a
        /// zero-length list becomes a new zero-length array. errorCode and timeout are copied
        /// afterwards because the constructor does not take them.
        /// </summary>
        public TradeOverCmd clone(){
            int[] cloneOffererGive = null;

            if(this.offererGive != null){
                cloneOffererGive = new int[this.offererGive.Length];
                for(int i=0; i<this.offererGive.Length; i++){
                    cloneOffererGive [i] = this.offererGive [i];
                }
            }

            int[] cloneOfferedGive = null;
            if(this.offeredGive != null){
                cloneOfferedGive = new int[this.offeredGive.Length];
                for(int i=0; i<this.offeredGive.Length; i++){
                    cloneOfferedGive [i] = this.offeredGive [i];
                }
            }

            TradeOverCmd tradeOverCmd = new TradeOverCmd (this.offererID, this.offeredID, this.offererPay, this.offeredPay, cloneOffererGive, cloneOfferedGive);
            tradeOverCmd.errorCode = this.errorCode;
            tradeOverCmd.timeout = this.timeout;
            return tradeOverCmd;
        }

        /// <summary>
        /// The two arrays are read after the four integers, and each element is converted with
        /// AsInt. A JSON offererGive of [5, 7] gives an int[2] holding 5 then 7.
        /// </summary>
        new public static Message Deserialize(JSONNode N){
            TradeOverCmd obj = new TradeOverCmd();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.offererID = N["offererID"].AsInt;
            obj.offeredID = N["offeredID"].AsInt;
            obj.offererPay = N["offererPay"].AsInt;
            obj.offeredPay = N["offeredPay"].AsInt;

            JSONArray tmpOffererGive = N["offererGive"].AsArray;
            int countOffererGive = tmpOffererGive.Count;
            int[] arrOffererGive = new int[countOffererGive];
            for(int i=0; i<countOffererGive; i++){
                arrOffererGive [i] = tmpOffererGive [i].AsInt;
            }
            obj.offererGive = arrOffererGive;

            JSONArray tmpOfferedGive = N["offeredGive"].AsArray;
            int countOfferedGive = tmpOfferedGive.Count;
            int[] arrOfferedGive = new int[countOfferedGive];
            for(int i=0; i<countOfferedGive; i++){
                arrOfferedGive [i] = tmpOfferedGive [i].AsInt;
            }
            obj.offeredGive = arrOfferedGive;

            return obj;
        }
    }
}
