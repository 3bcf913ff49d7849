/*
 * Carries a revolver turn to the game server: whether the player shoots, and the loaded-chamber
 * pattern. MonopolyScene sends it as "shoot".
 */
namespace FireSocket.Packets
{
    /// <summary>
    /// numBullets marks the loaded chambers with '1', e.g. "111000".
    /// </summary>
    public class ShootRequest : OutPacketMessage
    {
        public ShootRequest ()
        {

        }

        public ShootRequest (bool isShoot, string numBullets)
        {
            this.isShoot = isShoot;
            this.numBullets = numBullets;
        }

        public bool isShoot { get; set; }

        public string numBullets { get; set; }
    }
}
