/*
 * Carries a list of integer land ids, passed to the constructor or read from the "lands" array of
 * a JSON node.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class TornadoPlease : Message
    {
        public TornadoPlease ()
        {

        }

        public TornadoPlease (int[] lands)
        {
            this.lands = lands;
        }

        public int[] lands {
            get;
            set;
        }

        new public static Message Deserialize(JSONNode N){
            TornadoPlease obj = new TornadoPlease();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;

            // The result is sized to the JSON array's Count and filled in order with AsInt, so [2,
            // 6] becomes an int[2] holding 2 then 6.
            JSONArray tmp = N["lands"].AsArray;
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
