/*
 * Carries a list of integer land ids, taken from the "lands" array of a JSON node or passed to the
 * constructor.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class OlympicSelectCmd : Message
    {
        public OlympicSelectCmd (){}

        public OlympicSelectCmd(int[] lands){
            this.lands = lands;
        }

        public int[] lands {
            get;
            set;
        }

        /// <summary>
        /// Sizes the int array to the JSON array's Count and fills it in order, so an empty "lands"
        /// array yields a zero-length array.
        /// </summary>
        new public static Message Deserialize (JSONNode N) {
            OlympicSelectCmd obj = new OlympicSelectCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;

            JSONArray tmp = N ["lands"].AsArray;
            int count = tmp.Count;
            int[] arr = new int[count];
            for (int i = 0; i < count; i++) {
                arr [i] = tmp [i].AsInt;
            }
            obj.lands = arr;

            return obj;
        }


    }

}
