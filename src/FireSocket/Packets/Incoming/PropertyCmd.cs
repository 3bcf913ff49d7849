/*
 * Holds one property's data as received and turns it into the client's card model. Deserialize
 * reads a JSON node field by field and deserializeProperties applies it to each element of an
 * array; toCardVO then picks the matching CardVO subtype. clone and cloneProperties make deep
 * copies, including the rents array, so PlayerPropertiesCmd and UpdatePropertiesCmd can hold
 * snapshots that later edits do not touch.
 */
using SimpleLongJSON;
using Oblalin.Model;

namespace FireSocket.Packets.Incoming
{
    /// <summary>
    /// One board property as the server sends it: id is "land" plus its board index, name is the
    /// property's own id (e.g. "red2"), type is "land", "station" or "company".
    /// </summary>
    public class PropertyCmd
    {
        public PropertyCmd ()
        {

        }

        /// <summary>
        /// Takes every field except name, so clone sets name separately afterwards; rents is stored
        /// as passed, not copied.
        /// </summary>
        public PropertyCmd (string id, string type, string colorID, int[] rents, int mortage, int houseCost, int hotelCost,
                            int numHouses, bool hasHotel, bool isMortaged, int ownerID, bool isLamp)
        {
            this.id = id;
            this.type = type;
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

        public string id { get; set; }

        public string name { get; set; }

        public string type { get; set; }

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
        /// The client's card for this property: a LandVO with its houses and hotel, a StationVO or
        /// a CompanyVO, owned by ownerID (0 is the bank).
        /// </summary>
        public CardVO toCardVO () {
            // The type string picks the subtype by ordinal equality, so any other value, including
            // different casing, falls through to a plain CardVO that keeps the type.
            CardVO card;
            if (this.type == "land") {
                LandVO land = new LandVO (this.id, this.name, this.mortage, this.colorID, this.rents, this.houseCost, this.hotelCost, this.isMortaged);
                // The LandVO call does not pass the houses or the hotel, so they are copied onto
                // it afterwards.
                land.numHouses = this.numHouses;
                land.hasHotel = this.hasHotel;
                card = land;
            } else if (this.type == "station") {
                card = new StationVO (this.id, this.name, this.mortage, this.isMortaged);
            } else if (this.type == "company") {
                card = new CompanyVO (this.id, this.name, this.mortage, this.isLamp, this.isMortaged);
            } else {
                card = new CardVO (this.id, this.name, this.mortage, this.isMortaged, this.type);
            }
            // Set after the branches so every subtype, the fallback included, carries the owner.
            card.ownerID = this.ownerID;
            return card;
        }

        public PropertyCmd clone () {
            // Copying rents keeps the clone's array separate; since int is a value type, Clone of
            // an int[] is already a full copy, and null rents stay null.
            int[] cloneRents = null;
            if (this.rents != null) {
                cloneRents = (int[])this.rents.Clone ();
            }
            PropertyCmd cmd = new PropertyCmd (this.id, this.type, this.colorID, cloneRents, this.mortage, this.houseCost, this.hotelCost,
                                               this.numHouses, this.hasHotel, this.isMortaged, this.ownerID, this.isLamp);
            // name is not a constructor parameter, so without this line the clone would lose it.
            cmd.name = this.name;
            return cmd;
        }

        public static PropertyCmd[] cloneProperties (PropertyCmd[] properties) {
            // A null array gives back null rather than an empty array.
            if (properties == null) {
                return null;
            }
            PropertyCmd[] arr = new PropertyCmd[properties.Length];
            for (int i = 0; i < properties.Length; i++) {
                // Each element is cloned in turn, so the result has the same length and order;
                // three properties give three new PropertyCmd objects.
                arr [i] = properties [i].clone ();
            }
            return arr;
        }

        public static PropertyCmd[] deserializeProperties (JSONArray tmp) {
            // The result's length equals the JSON array's Count and keeps its order; an empty
            // array gives a zero-length result.
            int count = tmp.Count;
            PropertyCmd[] arr = new PropertyCmd[count];
            for (int i = 0; i < count; i++) {
                arr [i] = PropertyCmd.Deserialize (tmp [i]);
            }
            return arr;
        }

        public static PropertyCmd Deserialize (JSONNode N) {
            PropertyCmd obj = new PropertyCmd ();
            obj.id = N ["id"].Value;
            obj.name = N ["name"].Value;
            obj.type = N ["type"].Value;
            obj.colorID = N ["colorID"].Value;
            obj.mortage = N ["mortage"].AsInt;
            obj.houseCost = N ["houseCost"].AsInt;
            obj.hotelCost = N ["hotelCost"].AsInt;
            obj.numHouses = N ["numHouses"].AsInt;
            obj.hasHotel = N ["hasHotel"].AsBool;
            obj.isMortaged = N ["isMortaged"].AsBool;
            obj.ownerID = N ["ownerID"].AsInt;
            obj.isLamp = N ["isLamp"].AsBool;

            // rents is read last, so the early return below still leaves every other field filled.
            JSONArray tmpRents = N ["rents"].AsArray;
            // Without a rents array the object comes back with rents null rather than empty.
            if (tmpRents == null) {
                return obj;
            }
            int countRents = tmpRents.Count;
            int[] arrRents = new int[countRents];
            // Each entry goes through AsInt; for example [2, 10, 30] becomes int[3] {2, 10, 30}.
            for (int i = 0; i < countRents; i++) {
                arrRents [i] = tmpRents [i].AsInt;
            }
            obj.rents = arrRents;

            return obj;
        }
    }
}
