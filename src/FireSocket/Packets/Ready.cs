/*
 * Outgoing readiness message naming the room and the Extras chosen for it; Extras comes from
 * Oblalin.Server.
 */
using Oblalin.Server;

namespace FireSocket.Packets
{
    public class Ready : OutPacketMessage
    {
        public Ready ()
        {

        }

        public Ready (int roomID, Extras extras)
        {
            this.roomID = roomID;
            this.extras = extras;
        }

        public int roomID { get; set; }

        public Extras extras { get; set; }
    }
}
