/*
 * Base record for an ownable card; subclasses fix type and override clone to copy their own
 * fields.
 */
using UnityEngine;

namespace Oblalin.Model{
	public class CardVO {
		public string id;
		public string name;
		public int mortage;
		public string type;
		public bool isMortaged;

		public int ownerID;

		public bool tradeSelected;

        public CardVO(string id, string name, int mortage , bool isMortaged, string type)
        {
            this.id = id;
            this.name = name;
            this.mortage = mortage;
            this.isMortaged = isMortaged;
			this.type  = type;
        }


        /// <summary>
        /// Parses id from its fifth character on; an id shorter than four characters or with
        /// non-digits there throws.
        /// </summary>
        public int getLandID()
        {
            return int.Parse(this.id.Substring(4));
        }


		public virtual CardVO clone(){
			CardVO res = new CardVO( this.id, this.name, this.mortage, this.isMortaged, this.type );
			res.tradeSelected = this.tradeSelected;
			res.ownerID       = this.ownerID;
			return res;
		}

    }
}
