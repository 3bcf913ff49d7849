/*
 * Carries a game type string and the list of players in a game, with each JSON player element
 * parsed into a PlayerInfo.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets
{
    public class PlayersInfoCmd : Message
	{
		public PlayersInfoCmd ()
		{

		}

		public PlayersInfoCmd (PlayerInfo [] playersInfo, string gameType) 
		{
			this.playersInfo = playersInfo;
            this.gameType = gameType;
		}

		public PlayerInfo [] playersInfo {
			get;
			set;
		}

        /// <summary>
        /// Declared with new, so it hides an inherited gameType. Code that holds this object as a
        /// Message reads the base member, not this one.
        /// </summary>
        new public string gameType {
            get;
            set;
        }

		new public static Message Deserialize(JSONNode N){
			PlayersInfoCmd obj = new PlayersInfoCmd();
			obj.timeout = N ["timeout"].AsInt;
			obj.errorCode = N ["errorCode"].AsInt;
			obj.gameType = N ["gameType"].Value;


			// For each element a PlayerInfo is created and filled key by key. A new Extras is
			// created for every player, and its pawn and dice are read from the nested "extras"
			// object.
			JSONArray tmpPlayersInfo = N["playersInfo"].AsArray;
			int countPlayersInfo = tmpPlayersInfo.Count;
			PlayerInfo [] arrPlayersInfo = new PlayerInfo[countPlayersInfo];
			for(int i=0; i<countPlayersInfo; i++){
				arrPlayersInfo [i] = new PlayerInfo ();
				// Writes each raw player element and its id node to the Unity console before the
				// values are copied.
				Debug.Log (tmpPlayersInfo[i]);
				Debug.Log (tmpPlayersInfo[i]["id"]);
				arrPlayersInfo [i].id = tmpPlayersInfo[i]["id"].AsInt;
				arrPlayersInfo [i].nickname = tmpPlayersInfo[i]["nickname"].Value;
				arrPlayersInfo [i].avatar = tmpPlayersInfo[i]["avatar"].Value;
				arrPlayersInfo [i].gender = tmpPlayersInfo[i]["gender"].Value;
				arrPlayersInfo [i].vip = tmpPlayersInfo[i]["vip"].AsBool;
				arrPlayersInfo [i].externalID = tmpPlayersInfo[i]["externalID"].Value;
				arrPlayersInfo [i].client = tmpPlayersInfo[i]["client"].Value;
                arrPlayersInfo [i].rank = tmpPlayersInfo [i] ["rank"].AsInt;
                arrPlayersInfo [i].language = tmpPlayersInfo [i] ["language"].Value;
                arrPlayersInfo [i].extras = new Oblalin.Server.Extras ();
                arrPlayersInfo [i].extras.pawn = tmpPlayersInfo [i] ["extras"] ["pawn"].Value;
                arrPlayersInfo [i].extras.dice = tmpPlayersInfo [i] ["extras"] ["dice"].Value;
			}
			obj.playersInfo = arrPlayersInfo;

			return obj;
		}
	}
}
