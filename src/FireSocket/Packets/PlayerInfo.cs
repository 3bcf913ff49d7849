/*
 * Holds one player's profile: an integer id and rank, text fields for nickname, avatar, gender,
 * external id, client and language, a vip flag and an Extras object from Oblalin.Server.
 */
using UnityEngine;
using SimpleLongJSON;
using Oblalin.Server;

namespace FireSocket.Packets
{
    public class PlayerInfo
	{
		public PlayerInfo ()
		{
			
		}

		/// <summary>
		/// language is not a constructor parameter. It is set only through its property, as
		/// PlayersInfoCmd.Deserialize does.
		/// </summary>
		public PlayerInfo ( int id, string nickname, string avatar, string gender, bool vip, 
		                   string externalID, string client, Extras extras, int rank ) {
			this.id = id;
			this.nickname = nickname;
			this.avatar = avatar;
			this.gender = gender;
			this.vip = vip;
			this.externalID = externalID;
			this.client = client;
			this.extras = extras;
			this.rank = rank;
		}

		public int id {
			get;
			set;
		}
        public string nickname {
            get;
            set;
        }
		public string externalID {
			get;
			set;
		}
		public string gender {
			get;
			set;
		}
		public bool vip {
			get;
			set;
		}
		public string client {
			get;
			set;
		}
		public string avatar {
			get;
			set;
		}
        public Extras extras {
            get;
            set;
        }
        public int rank {
            get;
            set;
        }

        public string language {
            get;
            set;
        }
	}
}
