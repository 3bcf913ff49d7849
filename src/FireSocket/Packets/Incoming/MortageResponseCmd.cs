/*
 * Incoming reply carrying one flag, mortaging, read as a boolean; Deserialize fills it with
 * timeout and errorCode on a new instance.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class MortageResponseCmd : Message
    {
        public MortageResponseCmd ()
        {

        }

        public bool mortaging { get; set; }

        new public static Message Deserialize (JSONNode N) {
            MortageResponseCmd obj = new MortageResponseCmd ();
            obj.timeout = N ["timeout"].AsInt;
            obj.errorCode = N ["errorCode"].AsInt;
            obj.mortaging = N ["mortaging"].AsBool;
            return obj;
        }
    }
}
