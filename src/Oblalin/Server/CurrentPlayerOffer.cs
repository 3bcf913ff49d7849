/*
 * Carries six values set by the second constructor: two player ids, two int amounts and two int
 * arrays, which are stored as the same array references rather than copied.
 */
using FireSocket.Packets;

namespace Oblalin.Server {
  public class CurrentPlayerOffer {
    public CurrentPlayerOffer() { }

    public CurrentPlayerOffer(int fromPlayer, int toPlayer, int pay,
      int receive, int[] get, int[] give) {

      this.fromPlayer = fromPlayer;
      this.toPlayer = toPlayer;
      this.pay = pay;
      this.receive = receive;
      this.get = get;
      this.give = give;
    }

    public int fromPlayer { get; set; }
    public int toPlayer { get; set; }
    public int pay { get; set; }
    public int receive { get; set; }
    public int[] get { get; set; }
    public int[] give { get; set; }
  }
}
