/*
 * Describes one board property: its kind, id, color group, rent table, costs, buildings, mortage
 * state and owner id. toCmd turns the current values into a PropertyCmd to be sent.
 */
using FireSocket.Packets;
using FireSocket.Packets.Incoming;

namespace Oblalin.Server {
  public class ServerProperty {

    public ServerProperty() { }

    /// <summary>
    /// Callers may leave out isLamp, which is then false; the rents array is stored as the caller's
    /// own reference.
    /// </summary>
    public ServerProperty(string type, string id, string colorID, int[] rents,
    int mortage, int houseCost, int hotelCost, int numHouses, bool hasHotel,
    bool isMortaged, int ownerID, bool isLamp = false) {

      this.type = type;
      this.id = id;
      this.colorID = colorID;
      this.rents = rents;
      this.mortage = mortage;
      this.houseCost = houseCost;
      this.hotelCost = hotelCost;
      this.numHouses = numHouses;
      this.hasHotel = hasHotel;
      this.isMortaged = isMortaged;
      this.ownerID = ownerID;
      this.isLamp = isLamp;
    }

    public string type { get; set; }
    public string id { get; set; }
    public string colorID { get; set; }
    public int[] rents { get; set; }
    public int mortage { get; set; }
    public int houseCost { get; set; }
    public int hotelCost { get; set; }
    public int numHouses { get; set; }
    public bool hasHotel { get; set; }
    public bool isMortaged { get; set; }
    public int ownerID { get; set; }
    public bool isLamp { get; set; }

    /// <summary>
    /// Hands id before type, the reverse of this class's constructor order, and passes the rents
    /// array reference unchanged. The compressed flag does not change what is built.
    /// </summary>
    public PropertyCmd toCmd(bool compressed = false) {
      return new PropertyCmd(id, type, colorID, rents, mortage, houseCost,
                             hotelCost, numHouses, hasHotel, isMortaged,
                             ownerID, isLamp);
    }
  }
}
