/*
 * Carries a trade offer between two players: two player ids, two integer amounts and two integer
 * lists named get and give. It is built either through the full constructor or from a parsed JSON
 * node by Deserialize, which copies each scalar key and turns the "get" and "give" arrays into
 * fresh int arrays. clone produces a copy whose arrays can be changed without touching the
 * original.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OfferCmd : Message
    {

        public OfferCmd (int fromPlayer, int toPlayer, int pay, int receive, int[] get, int[] give)
        {
            this.fromPlayer = fromPlayer;
            this.toPlayer = toPlayer;
            this.pay = pay;
            this.receive = receive;
            this.get = get;
            this.give = give;
        }

        public OfferCmd ()
        {

        }

        public int fromPlayer {
            get;
            set;
        }

        public int toPlayer {
            get;
            set;
        }

        public int pay {
            get;
            set;
        }

        public int receive {
            get;
            set;
        }

        public int[] get {
            get;
            set;
        }

        public int[] give {
            get;
            set;
        }

        /// <summary>
        /// Copies both arrays element by element, so the copy and the original never share an
        /// array, and a null array stays null in the copy. errorCode and timeout are copied after
        /// construction because the constructor takes no parameters for them.
        /// </summary>
        public OfferCmd clone(){
            int[] cloneGet = null;

            if(this.get != null){
                cloneGet = new int[this.get.Length];
                for(int i=0; i<this.get.Length; i++){
                    cloneGet [i] = this.get [i];
                }
            }

            int[] cloneGive = null;
            if(this.give != null){
                cloneGive = new int[this.give.Length];
                for(int i=0; i<this.give.Length; i++){
                    cloneGive [i] = this.give [i];
                }
            }

            OfferCmd offerCmd = new OfferCmd (this.fromPlayer, this.toPlayer, this.pay, this.receive, cloneGet, cloneGive);
            offerCmd.errorCode = this.errorCode;
            offerCmd.timeout = this.timeout;
            return offerCmd;
        }

        /// <summary>
        /// Declared with new, so it hides the base method and a call through Message binds to the
        /// base one. Each JSON element is read with AsInt, so a "get" list of [4, 9] becomes an
        /// int[2] holding 4 then 9.
        /// </summary>
        new public static Message Deserialize (JSONNode N) {
            OfferCmd obj = new OfferCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.fromPlayer = N ["fromPlayer"].AsInt;
            obj.toPlayer = N ["toPlayer"].AsInt;
            obj.pay = N ["pay"].AsInt;
            obj.receive = N ["receive"].AsInt;

            JSONArray tmpGet = N ["get"].AsArray;
            int countGet = tmpGet.Count;
            int[] arrGet = new int[countGet];
            for (int i = 0; i < countGet; i++) {
                arrGet [i] = tmpGet [i].AsInt;
            }
            obj.get = arrGet;

            JSONArray tmpGive = N ["give"].AsArray;
            int countGive = tmpGive.Count;
            int[] arrGive = new int[countGive];
            for (int i = 0; i < countGive; i++) {
                arrGive [i] = tmpGive [i].AsInt;
            }
            obj.give = arrGive;

            return obj;
        }
    }
}
