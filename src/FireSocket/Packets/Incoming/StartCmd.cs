/*
 * Describes the setup of a game: a thinking time, the starting money, speed settings, a list of
 * places, and per-player pawn and color entries held in the small PawnCmd and PlayerColorCmd
 * types. Deserialize reads the scalar keys first, then builds places, playerColors and pawns from
 * JSON arrays, creating one small object per element. clone gives a deep copy by cloning each pawn
 * and color entry and copying places, so changes to the copy do not reach the original.
 */
using UnityEngine;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
	public class PawnCmd
	{
		public PawnCmd (int playerId, int pawnIndex)
		{
			this.playerID = playerId;
			this.pawnIndex = pawnIndex;
		}

		public PawnCmd ()
		{
			
		}

		public int playerID {
			get;
			set;
		}

		public int pawnIndex {
			get;
			set;
		}

		/// <summary>
		/// Returns a new PawnCmd with the same two ints. StartCmd.clone uses it so copied pawn
		/// lists share no entries.
		/// </summary>
		public PawnCmd clone(){
			return new PawnCmd (this.playerID, this.pawnIndex);
		}
	}

	public class PlayerColorCmd
	{
		public PlayerColorCmd (int playerID, string colorID)
		{
			this.playerID = playerID;
			this.colorID = colorID;
		}

		public PlayerColorCmd ()
		{
			
		}

		public int playerID {
			get;
			set;
		}

		public string colorID {
			get;
			set;
		}

		/// <summary>
		/// The new object refers to the same colorID string, which cannot be changed in place.
		/// </summary>
		public PlayerColorCmd clone(){
			return new PlayerColorCmd (this.playerID, this.colorID);
		}

	}

	public class StartCmd : Message
	{
		public StartCmd ()
		{
			
		}

		public StartCmd ( int timeToThink, PawnCmd[] pawns, PlayerColorCmd[] playerColors, int[] places, int startMoney, int speedMoveAfter, bool isFastGame, bool speedDice ) 
		{
			this.timeToThink = timeToThink;
			this.pawns = pawns;
			this.playerColors = playerColors;
			this.places = places;
			this.startMoney = startMoney;
			this.speedMoveAfter = speedMoveAfter;
			this.isFastGame = isFastGame;
            this.speedDice = speedDice;
		}

		public int timeToThink {
			get;
			set;
		}

		public int[] places {
			get;
			set;
		}

		public int startMoney {
			get;
			set;
		}
		
		public PawnCmd[] pawns {
			get;
			set;
		}

		public PlayerColorCmd[] playerColors {
			get;
			set;
		}

		public int speedMoveAfter {
			get;
			set;
		}

		public bool isFastGame {
			get;
			set;
		}
        public bool speedDice {
            get;
            set;
        }

		/// <summary>
		/// A null pawns array stays null in the copy. timeout and errorCode are set after
		/// construction because the constructor has no parameters for them.
		/// </summary>
		public StartCmd clone() {
			PawnCmd[] clonePawns = null;

			if(this.pawns != null){
				clonePawns = new PawnCmd[this.pawns.Length];
				for(int i=0; i<this.pawns.Length; i++){
					clonePawns [i] = this.pawns [i].clone ();
				}
			}

			int[] clonePlaces = new int[this.places.Length];
			for (int i = 0; i < this.places.Length; i++) {
				clonePlaces [i] = this.places [i];
			}

			PlayerColorCmd[] clonePlayerColors = new PlayerColorCmd[this.playerColors.Length];
			for(int i=0; i<this.playerColors.Length; i++) {
				clonePlayerColors [i] = this.playerColors [i].clone ();
			}

			StartCmd start = new StartCmd (this.timeToThink, clonePawns, clonePlayerColors, clonePlaces, this.startMoney, this.speedMoveAfter, this.isFastGame, this.speedDice);
			start.timeout = this.timeout;
			start.errorCode = this.errorCode;
			return start;
		}

		new public static Message Deserialize(JSONNode N){
			StartCmd obj = new StartCmd();
			obj.timeout = N ["timeout"].AsInt;
			obj.errorCode = N ["errorCode"].AsInt;
			obj.timeToThink = N["timeToThink"].AsInt; 
			obj.startMoney = N["startMoney"].AsInt;
			obj.speedMoveAfter = N["speedMoveAfter"].AsInt;
			obj.isFastGame = N ["isFastGame"].AsBool;
            obj.speedDice = N["speedDice"].AsBool;

			JSONArray tmpPlaces = N["places"].AsArray;
			int countPlaces = tmpPlaces.Count;
			int[] arrPlaces = new int[countPlaces];
			for(int i=0; i<countPlaces; i++){
				arrPlaces [i] = tmpPlaces [i].AsInt;
			}
			obj.places = arrPlaces;

			JSONArray tmpPlayerColors = N["playerColors"].AsArray;
			int countPlayerColors = tmpPlayerColors.Count;
			PlayerColorCmd[] arrPlayerColors = new PlayerColorCmd[countPlayerColors];
			for(int i=0; i<countPlayerColors; i++){
				// Each playerColors element is an object whose "playerID" and "colorID" keys
				// become one PlayerColorCmd, so three elements give three entries in the same
				// order.
				arrPlayerColors[i] = new PlayerColorCmd (tmpPlayerColors [i] ["playerID"].AsInt, tmpPlayerColors [i] ["colorID"].Value);
			}
			obj.playerColors = arrPlayerColors;

			// pawns is assigned only when the JSON array is non-null and has at least one element.
			// With zero pawns the property stays at its default null instead of an empty array.
			JSONArray tmpPawns = N["pawns"].AsArray;
			if(tmpPawns != null && tmpPawns.Count > 0){
				int countPawns = tmpPawns.Count;
				PawnCmd[] arrPawns = new PawnCmd[countPawns];
				for(int i=0; i<countPawns; i++){
					arrPawns[i] = new PawnCmd(tmpPawns [i] ["playerID"].AsInt, tmpPawns [i] ["pawnIndex"].AsInt);
				}
				obj.pawns = arrPawns;
			}

			return obj;
		}
	}
}
