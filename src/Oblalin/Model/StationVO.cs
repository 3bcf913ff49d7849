/*
 * Station card tagged "station" with no fields of its own; clone copies mortgage state, owner and
 * trade selection.
 */
namespace Oblalin.Model
{
	public class StationVO : CardVO
    {
        public StationVO(string id, string name, int mortage, bool isMortaged = false) : base(id, name, mortage, isMortaged, "station")
        {
        }

		public override CardVO clone(){
			StationVO res = new StationVO( this.id, this.name, this.mortage, this.isMortaged );
			res.ownerID = this.ownerID;
			res.tradeSelected = this.tradeSelected;
			return res;
		}
    }
}
