/*
 * Holds two strings, pawn and dice, that start empty instead of null.
 */
using FireSocket.Packets;

namespace Oblalin.Server {
  public class Extras {
    public string pawn = string.Empty;
    public string dice = string.Empty;

    public Extras() {

    }
  }
}
