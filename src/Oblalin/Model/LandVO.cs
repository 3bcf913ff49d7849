/*
 * Land card tagged "land" with color group, rent table, building costs and buildings; clone copies
 * all of them.
 */
namespace Oblalin.Model
{
	public class LandVO : CardVO
    {
		public string colorID;
		public int[] rents;
		public int houseCost;
		public int hotelCost;

        public int numHouses;
        public bool hasHotel;

		public LandVO(string id, string name, int mortage, string colorID, int[] rents, int houseCost, int hotelCost, bool isMortaged = false):base(id,name,mortage,isMortaged,"land"){
			this.colorID = colorID;
			this.rents  = rents;
			this.houseCost = houseCost;
			this.hotelCost = hotelCost;
		}

		public override CardVO clone(){
			// rents is passed as the same array reference, so a change to one object's rent
			// entries shows in the other.
			LandVO res = new LandVO( this.id, this.name, this.mortage, this.colorID, this.rents, this.houseCost, this.hotelCost,  this.isMortaged );
			res.ownerID = this.ownerID;
			res.tradeSelected = this.tradeSelected;
			res.numHouses = this.numHouses;
			res.hasHotel = this.hasHotel;
			return res;
		}
    }
}
