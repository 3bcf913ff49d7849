/*
 * Data for one auction bid: bidder name, amount, whether it is the last bid, and its time, set by
 * constructor or properties.
 */
using System;

namespace Oblalin.Model
{
    public class BidItem
    {

        public BidItem()
        {
        }

		public BidItem( string username, int bid, bool isLast, DateTime bidTime ){
			this.username = username;
			this.bid = bid;
			this.isLast = isLast;
			this.bidTime = bidTime;
		}

        public string username { get; set; }

        public int bid { get; set; }

        public bool isLast { get; set; }

        public DateTime bidTime { get; set; }
    }
}
