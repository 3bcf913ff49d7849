/*
 * Carries a single land id, set by the constructor or read from the "landID" key with the
 * inherited timeout and errorCode.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class Tornado : Message
    {
        public Tornado ()
        {

        }

        public Tornado (int landID)
        {
            this.landID = landID;
        }

        public int landID {
            get;
            set;
        }

        new public static Message Deserialize(JSONNode N){
            Tornado obj = new Tornado();
            obj.timeout = N["timeout"].AsInt;
            obj.errorCode = N["errorCode"].AsInt;
            obj.landID = N["landID"].AsInt;
            return obj;
        }
    }
}
