/*
 * Outgoing request with no fields, so its type alone is the message.
 */
namespace FireSocket.Packets
{
    public class BluetoothGameReady : OutPacketMessage
    {
        public BluetoothGameReady ()
        {

        }
    }
}
