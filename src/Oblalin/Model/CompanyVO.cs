/*
 * Company card tagged "company" with an isLamp flag; clone copies it along with mortgage state,
 * owner and trade selection.
 */
namespace Oblalin.Model
{
	public class CompanyVO : CardVO
    {
        public bool isLamp;


        public CompanyVO( string id, string name, int mortage, bool isLamp, bool isMortaged = false ) : base( id,name,mortage,isMortaged, "company") {
            this.isLamp = isLamp;
        }

		public override CardVO clone(){
			CompanyVO res = new CompanyVO( this.id, this.name, this.mortage, this.isLamp, this.isMortaged );
			res.ownerID       = this.ownerID;
			res.tradeSelected = this.tradeSelected;
			return res;
		}
    }
}
