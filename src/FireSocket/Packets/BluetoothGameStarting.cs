/*
 * The host's start signal: a joiner hands gameType, the board id, to onStart and takes the
 * envelope's playerID as its own.
 */
namespace FireSocket.Packets
{
    public class BluetoothGameStarting : OutPacketMessage
    {
        public BluetoothGameStarting ()
        {

        }

        public BluetoothGameStarting (string gameType)
        {
            this.gameType = gameType;
        }

        public string gameType { get; set; }
    }
}
