/*
 * Turns named server commands into changes on the game scene: player panels, pawns, dice, money,
 * property ownership, trades, auctions, chat, sounds and achievements. handleAsyncCommand wraps a
 * message in a GamePacket and passes it to the view, either at once or after message.timeout
 * through EasyTimer. handleCommand logs the payload and applies ready-checks before acting. It
 * drops commands while no view is set, until "players_info" has been handled, and until "start"
 * has been handled. In multiplayer it also drops commands whose room ID differs from the model's.
 * It then switches on the command name. State is shared through the singleton instance, the view
 * that the caller assigns, and the ModelLocator singleton, which holds mode, roomID, player and
 * selfPlayerInfo.
 */
using Oblalin.Model;
using Oblalin.Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;

namespace Oblalin.Client
{
	/// <summary>
	/// Holds no per-command state of its own: everything a command changes lives on the assigned
	/// view, on the PlayerVO objects in view.players, or on the ModelLocator singleton.
	/// </summary>
	public class CommandHandler
	{
		/// <summary>
		/// Created on the first getInstance call and returned by every later call.
		/// </summary>
		private static CommandHandler instance;
		
		//App Vars
		public MonopolyScene view;
		/// <summary>
		/// Taken from the ModelLocator singleton once, when this object is constructed; mode,
		/// roomID, player, selfPlayerInfo and similar shared values are read from it.
		/// </summary>
		private ModelLocator _model = ModelLocator.getInstance();		
		
		public CommandHandler ()
		{
		}
		
		/// <summary>
		/// Lazily builds the single instance and runs init on it exactly once; later calls skip
		/// both steps.
		/// </summary>
		public static CommandHandler getInstance()
		{
			if (instance == null) 
			{
				instance = new CommandHandler();
				instance.init();
			}
			return instance;
		}
		
		
		/// <summary>
		/// Has an empty body; getInstance calls it once, right after construction.
		/// </summary>
		public void init()
		{
		}
		
		/// <summary>
		/// A timeout above zero defers delivery through EasyTimer, and zero or a negative value
		/// delivers at once. Either way the view receives a GamePacket tagged Commands.GAME that
		/// carries the same name and message.
		/// </summary>
		public void handleAsyncCommand(string name, FireSocket.Packets.Message message) 
		{
			if(message.timeout > 0) {
				EasyTimer.SetTimeout(delegate() {
					view.onGameCommand(new GamePacket(Commands.GAME, name, message));
				}, message.timeout);
			} else {
				view.onGameCommand(new GamePacket(Commands.GAME, name, message));
			}
		}
		
		/// <summary>
		/// name selects the case below, and the cast inside each case expects the matching message
		/// subtype. toRoomID is compared with the model's room only in multiplayer.
		/// </summary>
		public void handleCommand(string name, FireSocket.Packets.Message message, int toRoomID) 
		{
			// Payloads of these command names are never serialized, so their log line shows an
			// empty data field.
			string[] skippedCmds = new string[] { "update_properties" };
			
			string jsonMessage = string.Empty;
			// A serialization failure only logs a warning; jsonMessage stays empty and the command
			// is still processed.
			try{
			jsonMessage = Array.IndexOf(skippedCmds, name) > -1 ? string.Empty : WrapSerializer.Serialize(message.GetType(), message);
			}
			catch(System.Exception e){Utils.trace ("[WARNING] not important serialize exception: " + e.Message);}
			
				//If we process a message that was sent for another game, skip it. This may resolve issues with rejoining games		
			
			string log = _model.mode == ModelLocator.MULTIPLAYER ? "[MP]" : "[SOLO]";
			
			Utils.trace(log + " Receiving: " + name + " data: " + jsonMessage);
			
			
#region IMPORTANT TO MAKE SURE WE ARE READY
			// The guards run in a fixed order. For example, "start" arriving before "players_info"
			// fails the second guard. "current_player_turn" arriving after "players_info" but
			// before "start" fails the third guard.
			if(view == null)
			{
				Utils.trace("[ERROR] stopping cmd from crashing game - NO VIEW");
				return;
			}
		
			if(!view.playersInfoReceived && name != "players_info")
			{
				Utils.trace("[ERROR] stopping cmd from crashing game - NO PLAYERS INFO. Cmd:" + name);
				return;
			}
			
			if(!view.gameStarted && name != "players_info" && name != "start")
			{
				Utils.trace("[ERROR] stopping cmd from crashing game - NO START CMD. Cmd:" + name);
				return;
			}
			
			// Only multiplayer checks the room, so other modes accept commands whatever toRoomID
			// they carry.
			if(_model.mode == ModelLocator.MULTIPLAYER && toRoomID != _model.roomID)
			{
				Utils.trace("[WARNING] stopping cmd from diff. game from crashing game - NO PLAYERS INFO. Cmd:" + name + " for room:"+toRoomID+ " thisRoomID:" + _model.roomID);
				return;
			}
#endregion
			
			
			
			// There is no default case, so an unrecognised name does nothing beyond the log line
			// already written.
			switch(name)
			{
				// Rebuilds view.players from scratch, so a repeated players_info replaces every
				// PlayerVO and any money, place or color stored on the old ones.
				case "players_info" :
					PlayersInfoCmd infoCmd = (PlayersInfoCmd)message;
					PlayerInfo[] plInfos = infoCmd.playersInfo;
					
					Debug.Log("Players Info type: " + infoCmd.gameType);
					
					view.players = new List<PlayerVO>();
					
					
					//Track players start
					AchievementsManager.getInstance().gameStarted(_model.mode, plInfos.Length);
					
					PlayerVO pvo;
					// Maps each pawn ID to the first PlayerVO that claimed it; this is used to
					// settle duplicate pawn choices in the loop.
					Dictionary<string,PlayerVO> usedPawns = new Dictionary<string,PlayerVO>();
					for(int i=0; i<plInfos.Length; i++) {
						pvo = new PlayerVO();
						pvo.playerID = plInfos[i].id;
						
						// The web URL prefix is added only to a non-empty, non-null avatar that
						// lacks "http". For example, "img/a.png" gets the prefix, while a full
						// http address is kept as it is.
						string avPath = plInfos[i].avatar != string.Empty && plInfos[i].avatar != null && plInfos[i].avatar.IndexOf("http") == -1 ? Config.WEB_URL : string.Empty;
						
						// A null avatar passes this check, but concatenating null gives an empty
						// string, so the result is empty either way.
						pvo.avatar = plInfos[i].avatar != string.Empty ? avPath + plInfos[i].avatar : string.Empty;
						pvo.username = plInfos[i].nickname;
						pvo.gender = plInfos[i].gender;
						pvo.rank = plInfos[i].rank;
						// A missing language falls back to the current UI language, upper-cased.
						pvo.language = plInfos[i].language != null && plInfos[i].language != string.Empty ? plInfos[i].language : Texts.inst.lang.ToUpper();
						pvo.externalID = plInfos[i].externalID;
						pvo.vip = plInfos[i].vip;
						// Missing extras give empty strings instead of null, because later code
						// compares pawnID with string.Empty and reads its Length.
						pvo.pawnID 		= plInfos[i].extras == null || plInfos[i].extras.pawn == null 	? string.Empty : plInfos[i].extras.pawn;
						pvo.diceID 		= plInfos[i].extras == null || plInfos[i].extras.dice == null ? string.Empty : plInfos[i].extras.dice;
						
						//remove new - incompatible
						if(pvo.pawnID == "pirate" || pvo.pawnID == "pencil" || pvo.pawnID == "wheel")
						{
							pvo.pawnID = string.Empty;
						}		
						
						//Client 
						_model.player = plInfos[i].id == _model.selfPlayerInfo.id ? pvo : _model.player;
						
						//make sure 1 pawn is not shared by more than 2 players
						if(pvo.pawnID != string.Empty && !usedPawns.ContainsKey(pvo.pawnID))
						{
							usedPawns.Add(pvo.pawnID, pvo);
						}
						else if(pvo.pawnID != string.Empty) {
							//clear the pawnID of this guy
							if(plInfos[i].id == _model.selfPlayerInfo.id && usedPawns.ContainsKey(pvo.pawnID)) {
								PlayerVO pvo2 = usedPawns[pvo.pawnID];
								pvo2.pawnID = string.Empty;	
							} else if(plInfos[i].id != _model.selfPlayerInfo.id && usedPawns.ContainsKey(pvo.pawnID)) {
								pvo.pawnID = string.Empty;
							}
						}
						
						view.players.Add(pvo);
					}
					
					// Shows the side panel that holds the player panels.
					view.rightPanel.SetActive(true);
					
					// Marks the local player online only when one of the entries matched
					// selfPlayerInfo.
					if(_model.player != null) _model.player.isOnline = true;
					
					// With N players, the panels from letter N+1 up to F are hidden. For example,
					// 3 players hide D, E and F, and 6 players hide none. Counts outside 2 to 6
					// leave every panel visible.
					int numPlrs = plInfos.Length;
					if(numPlrs == 2)
					{
						view.playerViews["PlayerC"].SetActive(false);
						view.playerViews["PlayerD"].SetActive(false);
						view.playerViews["PlayerE"].SetActive(false);
						view.playerViews["PlayerF"].SetActive(false);
					}
					else if(numPlrs == 3)
					{
						view.playerViews["PlayerD"].SetActive(false);
						view.playerViews["PlayerE"].SetActive(false);
						view.playerViews["PlayerF"].SetActive(false);
					}
					else if(numPlrs == 4)
					{
						view.playerViews["PlayerE"].SetActive(false);
						view.playerViews["PlayerF"].SetActive(false);
					}
					else if(numPlrs == 5)
					{
						view.playerViews["PlayerF"].SetActive(false);
					}
					
					// Six players give a height of 68 and five give 105; any other count gives
					// 130. The height is applied to every panel, hidden ones included.
					int panelPlayerHeight = numPlrs == 6 ? 68 : numPlrs == 5 ? 105 : 130;
					
					for(int i=0; i<view.playerViews.Count; i++) {
						KeyValuePair<string, GameObject> playerView = view.playerViews.ElementAt(i);
						RectTransform rt = playerView.Value.GetComponent<RectTransform>();
						rt.GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = panelPlayerHeight;
						
						// Only a six-player game swaps in the smaller panel background.
						if(numPlrs == 6) {
							playerView.Value.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Images/player/panel_6players");
						}
					}
					
					// Set last, so later commands pass the readiness guard only after the panels
					// are fully built.
					view.playersInfoReceived = true;
				break;
			
				// Marks the game as started, then assigns money, colors, panel slots, pawns and
				// dice mode. It relies on view.players from players_info.
				case "start" :
					StartCmd startCmd = (StartCmd)message;
					
					view.gameStarted = true;
					// Only positive values override the model's move speed; zero or less keeps the
					// existing value.
					view.timeToThink = startCmd.timeToThink;
					view.isFastGame = startCmd.isFastGame;
					
					//View part - VIEW
					if(Utils.parseInt(startCmd.speedMoveAfter) > 0)
						_model.SPEED_MOVE_AFTER_X = Utils.parseInt(startCmd.speedMoveAfter);
					
					view.places = startCmd.places;
					// A player ID that is not found shows a popup and stops this loop with break.
					// Entries after it get no starting money or color.
					foreach(PlayerColorCmd colorNum in startCmd.playerColors)
					{
						PlayerVO player = view.getPlayerByID(colorNum.playerID);
						if(player == null){
							Utils.trace("CAN NOT FIND PLAYER" + colorNum.playerID);
							ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("CAN NOT FIND PLAYER" + colorNum.playerID);
							break;
						}
						player.money = startCmd.startMoney;
						player.colorID = colorNum.colorID;
					}
					
					//reverse places - assign the initial player view to the player
					Array.Reverse(view.places);
		            // Place IDs must be distinct, because Dictionary.Add throws on a repeated key.
		            Dictionary<int,string> usedPlaces = new Dictionary<int, string>();
		            string[] playerNames = new string[] { "PlayerA", "PlayerB", "PlayerC", "PlayerD", "PlayerE", "PlayerF" };
		            // Players missing from places take the next free panel names in list order.
		            // With two places, an unlisted third player gets PlayerC.
		            int freeIndex = view.places.Length;
		            for (int i = 0; i<view.places.Length; i++)
		            {
		                usedPlaces.Add(view.places[i], playerNames[i]);
		            }
		
		            for (int i = 0; i < view.players.Count; i++) {
		                //check for non assigned player;
		                if(!usedPlaces.ContainsKey(view.players[i].playerID)) {
		                    usedPlaces.Add(view.players[i].playerID, playerNames[freeIndex++]);
		                }
		            }
		
					// Fills each player's panel with name, flag, avatar, money and pawn image,
					// using the viewID assigned just above.
					for(int i = 0; i < view.players.Count; i++) {
		                PlayerVO player = view.getPlayerByID(view.players[i].playerID);
						player.viewID = usedPlaces[view.players[i].playerID];
		                GameObject panel = view.playerViews[player.viewID];
		                Text text = panel.transform.Find("UsernameText").GetComponent<Text>();
		                text.text = player.username;
		                
		                //Flag from playerInfo - both for multiplayer and passToPlayer - we dont have flags with english code - we need the lang code
						string flagName = _model.mode == ModelLocator.MULTIPLAYER ? player.language.ToUpper() : Texts.inst.lang.ToUpper();
		                panel.transform.Find("FlagImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/flags/" + flagName);
		                Image avatarImg = panel.transform.Find("MaskImage/AvatarImage").GetComponent<Image>();
		                
		                // A non-empty avatar is downloaded asynchronously and turned into a sprite
		                // covering the whole texture with a centred pivot. A negative player ID
		                // with no avatar gets the robot image; any other case keeps the panel's
		                // existing sprite.
		                if(player.avatar != string.Empty) {
							WWWClient client = new WWWClient(view, player.avatar);
							client.OnDone = delegate(WWW www) {avatarImg.sprite = Sprite.Create(www.texture, new Rect(0, 0,www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));};
							client.Request();
							client.Timeout = 8f;
		                } else if (player.playerID < 0) {
		                	avatarImg.sprite = Resources.Load<Sprite>("Images/player/robot");
		                }
						
		                Text moneyText = panel.transform.Find("MoneyText").GetComponent<Text>();
		                moneyText.text = player.money + "";
		
		                // A custom pawn uses its own image; otherwise the image is chosen by
		                // color, as default_<colorID>.
		                Sprite pawnSprite = player.pawnID != string.Empty ? Resources.Load<Sprite>("Images/pawns/" + player.pawnID) : Resources.Load<Sprite>("Images/pawns/default_" + player.colorID);
		                panel.transform.Find("PawnImage").GetComponent<Image>().sprite = pawnSprite;
		            }
		
					//make sure the regular pawns are on
					for(int i=0; i<view.players.Count; i++) {
						PlayerVO pawnPlr = view.getPlayerByID(view.players[i].playerID);
						if(pawnPlr != null && pawnPlr.pawnID.Length > 0 && pawnPlr.pawnID != "pirate" && pawnPlr.pawnID != "pencil" && pawnPlr.pawnID != "wheel")
						{
							GameObject p = view.playerPawns[pawnPlr.pawnID];
                			p.SetActive(true);
							Vector3 offset = view.cells[0].transform.position + view.pawnOffsets[pawnPlr.colorID];
							if(view.pawnOffsets.ContainsKey(pawnPlr.pawnID))
								offset += view.pawnOffsets[pawnPlr.pawnID];
							
            				p.transform.position = offset;
						}
						else if(pawnPlr != null)
						{
							view.playerPawns[pawnPlr.colorID].SetActive(true);
						}
					}
					
					// pawns is optional. Each entry records placeIndex and moves the matching pawn
					// object to that cell plus the color offset. Unknown players are skipped.
					if(startCmd.pawns != null){
						foreach(PawnCmd p in startCmd.pawns)
						{
							PlayerVO player = view.getPlayerByID(p.playerID);
							int pawnPosition = p.pawnIndex;
							
							if(player == null) {
								Utils.trace("[ERROR] game start cmd: pawn plr is null " + p.playerID);
								continue;
							}
							player.placeIndex = pawnPosition;
							
			                // Selects the color pawn when pawnID is empty and the custom pawn
			                // otherwise, using the same rule as the activation loop above.
			                GameObject pawn = view.playerPawns[player.pawnID.Length <= 0 ? player.colorID : player.pawnID];
							pawn.transform.position = view.cells[pawnPosition].transform.position + view.pawnOffsets[player.colorID];
						}
					}
					
					//play game music when starting
					if(view.activated) {
						SoundUtils.instance.playMusic(SoundUtils.MUSIC);
					}
					
					if(PlayerPrefs.GetInt("disabledMusic") == 1) {
						SoundUtils.instance.muteMusic(true);
					}
					
					// Speed dice changes the roll button sprite and runs the extra dice setup.
					view.isSpeedDice = startCmd.speedDice;
					view.rollButtonImage.GetComponent<Image>().sprite = view.isSpeedDice ? Resources.Load<Sprite>("Images/rollBtnSD") : Resources.Load<Sprite>("Images/rollBtn");
					
					if(view.isSpeedDice) view.setupSpeedDice();
				break;
				
				// Starts a turn. It ends any land selection, shows or hides the roll button,
				// handles jail and clears leftover immunity highlights.
				case "current_player_turn":
					CurrentPlayerCmd currentPlayer = (CurrentPlayerCmd)message;
					
					view.currentPlayerID = currentPlayer.currentPlayerID;
					
					// Clears pending hit targets. If hit or olympics selection was active, it
					// switches both off and re-enables the lands.
					view.hitOnLands = new string[0];
					if(view.hitEnabled || view.olympicsSelectionEnabled) {
						view.hitEnabled = false;
						view.olympicsSelectionEnabled = false;
						view.enableLands();
					}
					
					// An ID of 0 is treated as invalid: it is logged and reported with the server
					// log, and the rest of the turn setup is skipped.
					if(currentPlayer.currentPlayerID == 0)
					{
						Utils.trace("CURRENT PLAYER IS 0 !!!");
						view.StartCoroutine(view.GetServerLogAndReport("CURRENT PLAYER IS 0 !!!"));
						break;
					}
					PlayerVO currPlayer = view.getPlayerByID(currentPlayer.currentPlayerID);
					
					// The roll button shows only when the server allows rolling and the turn
					// belongs to the local player; this reads _model.player, which players_info
					// sets.
					bool enableRoll = currentPlayer.enableRoll && currentPlayer.currentPlayerID == _model.player.playerID;
					
					//some new busness logic
					view.hideDices();
					
					view.rollButtonImage.SetActive(enableRoll);
					view.canFinish = false;
					
					// At this point the roll button and canFinish have already been updated for an
					// unknown player, but no turn is set.
					if(currPlayer == null) {
						Utils.trace("curr plr is null: " + currentPlayer.currentPlayerID);
						break;
					}
					
					_model.bidCurrentTimeString = string.Empty;
					view.setTurn(currPlayer, -1);
					
					// A stored place of 30 is moved to 10, the same cell that jailed players are
					// put on below.
					if(currPlayer.placeIndex == 30) {
						currPlayer.placeIndex = 10;
					}
					
					bool stayInJail = false;
					// The jail panel appears only for the local player, on their own turn, while
					// in jail; every other case closes open panels instead.
					if(enableRoll && currentPlayer.inJail) {
						stayInJail = true;
						currPlayer.hasJailCard = currentPlayer.hasJailCard;
						view.showJailPanel(currPlayer);
						currPlayer.placeIndex = 10;
					}else{
						view.removePanels();
					}
					
					if(enableRoll)
					{
						SoundUtils.instance.playSound(SoundUtils.MY_TURN, 0f, -1);
						// The fast-game timer does not start while staying in jail or while seated
						// out.
						if(!stayInJail && !_model.seatedOut)
							view.initFastGameTimer();
						if(_model.player.hasImmunity) {
							view.immunityButton.SetActive(true);
							view.immunityButton.GetComponent<Button>().interactable = true;
						}
						
					}
				
					if(view.tutorialMode)
				    {
				        view.tutorial.onCurrentPlayerTurn(currPlayer,stayInJail);
				    }
					
					// Strips the shield from every player that the "immunity" case marked, leaving
					// only the renderer's first material. Custom pawns keep their renderer on a
					// child, so they use GetComponentInChildren.
					foreach (PlayerVO item in view.players)
	                {
	                    //remove remaining highlights
	                    if (item.immunityActive)
	                    {
							item.immunityActive = false;
	                        
							bool pawnEmpty = item.pawnID == string.Empty || item.pawnID == null;
							if(pawnEmpty) {
								GameObject myPawn = view.playerPawns[item.colorID];
								Material pawnMaterial = myPawn.GetComponent<Renderer>().materials[0];
								myPawn.GetComponent<Renderer>().materials = new Material[] { pawnMaterial };
							} else {
								GameObject myPawn = view.playerPawns[item.pawnID];
								Material pawnMaterial = myPawn.GetComponentInChildren<Renderer>().materials[0];
								myPawn.GetComponentInChildren<Renderer>().materials = new Material[] { pawnMaterial };
							}
	                    }
	                }
				
					break;
				
	            // Stores the dice values that choose_dice_please and the sell and mortgage
	            // responses read later. It animates the dice using the roller's dice skin, or the
	            // default skin when the player is unknown.
	            case "player_rolled":
	                PlayerRolledCmd player_rolled = (PlayerRolledCmd)message;
					
					view.rollButtonImage.SetActive(false);
					if(view.immunityButton != null && view.immunityButton.activeSelf) {
						view.immunityButton.GetComponent<Button>().interactable  = false;
					}
					
	                view.lastDice1Value = player_rolled.dice1Value;
					view.lastDice2Value = player_rolled.dice2Value;
					view.lastDice3Value = player_rolled.dice3Value;
					
					PlayerVO rolledPlr = view.getPlayerByID(player_rolled.playerID);
	                view.playDices(player_rolled.dice1Value, player_rolled.dice2Value, rolledPlr == null ? string.Empty : rolledPlr.diceID, player_rolled.dice3Value);

					//Sound
					SoundUtils.instance.playSound(SoundUtils.ROLLING_DICES,0f,-1);
	                
					//move the pawn too - 3 seconds after for dice roll
					if(player_rolled.moveAlso && rolledPlr != null)
	                {
	                    view.StartCoroutine(view.PawnMovement(rolledPlr, rolledPlr.placeIndex, player_rolled.moveTo, false, false, 3f));
	                    rolledPlr.placeIndex = player_rolled.moveTo;
	                } else if(rolledPlr == null) {
						Utils.trace("[ERROR] player_rolled player is null plrID:" + player_rolled.playerID);
					}
					
					//remember if somebody is in jail last one to move is special case - sound up
					if(!player_rolled.hasSomebodyInJail) {
					    view.playJailCellUp();
					}
					
					//Tutorial
					if(view.tutorialMode) {
						view.tutorial.onPlayerRolled(player_rolled.playerID, player_rolled.dice1Value, player_rolled.dice2Value);
					}
	                break;
				// Copies the server's action permissions and eligible land lists, then refreshes
				// the action buttons from them.
				case "play_options":
					 PlayOptionsCmd playOptions = (PlayOptionsCmd)message;
					 
					 view.canSell = playOptions.canSell;
					 view.canBuild = playOptions.canBuild;
					 view.canMortage = playOptions.canMortage;
					 view.canUnmortage = playOptions.canUnmortage;
					 view.canTravel = playOptions.canTravel;
					 view.buildOnLands = playOptions.buildOnLands;
					 view.sellOnLands = playOptions.sellOnLands;
					 view.mortageAvailableLands = playOptions.mortageAvailableLands;
					 view.unmortageAvailableLands = playOptions.unmortageAvailableLands;
					 view.travelAvailableLands = playOptions.travelAvailableLands;
					 
					 view.updateButtons();
				break;
	            // Acknowledgements that need no client action.
	            case "roll_dices_response": 
	                break;
				case "complete_round_response":
				break;
				case "buy_land_response":
					// Error code 5 shows the not-enough-money popup; the monopoly achievement
					// check below runs whatever the error code.
					if(message.errorCode == 5) {
						ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Unable to buy - not enough money");
					}
					//ACH TEST
	                AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);
					
					if(view.tutorialMode)
	                {
	                    view.tutorial.onLandBoughtResponse();
	                }
				break;
	
	            case "buy_auction_please":
	                BuyAuctionCmd buy_or_auction = (BuyAuctionCmd)message;
	                view.showForSalePanel(buy_or_auction.landID);
	                break;
	
	            // The rent panel receives the looked-up players even if either is null. The
	            // achievement counts only rent received by the local player, and Olympic rent also
	            // clears the Olympics marker.
	            case "pay_rent":
	                PayRentCmd pay_rent = (PayRentCmd)message;
	                PlayerVO winner = view.getPlayerByID(pay_rent.winnerID);
	                PlayerVO loser = view.getPlayerByID(pay_rent.loserID);
	                view.showRentPanel(pay_rent.rent, loser, winner);
	                //Ach
					if(winner != null && winner.playerID == _model.selfPlayerInfo.id) {
						AchievementsManager.getInstance().rentReceived(pay_rent.rent);
					}
					
					if(pay_rent.isOlympic) {
						view.clearOlympics();
					}
	            break;
			// For each listed player, the difference is animated before the new amount is stored.
			// For example, 1500 going to 1300 animates -200. Bankruptcy fires only when the flag
			// changes from false to true. Free parking money is updated after the loop.
			case "update_money":
				UpdateMoneyCmd update_money = (UpdateMoneyCmd)message;
				
				foreach(PlayerMoneyCmd moneyPlayer in update_money.players)
				{
					PlayerVO player = view.getPlayerByID(moneyPlayer.playerID);
					
					if(player == null){
						Utils.trace("[ERROR] NO PLAYER TO UPDATE MONEY!!!");
					}else{
						if(player.money != moneyPlayer.money && moneyPlayer.money - player.money != 0)
							view.animateMoney(player, (int) (moneyPlayer.money - player.money));
						
						if(!player.bancrpted && moneyPlayer.bancrpted)
							view.bankruptPlayer(player);
						
						view.setPlayerMoney(player, (int)moneyPlayer.money);
						player.setMoney((int)moneyPlayer.money);
					}
				}
				
				view.setParkingMoney(update_money.freeParkingMoney);
				Utils.trace("Update money cmd processed");
			break;
			// The owner ID must resolve to a player, because its pawnID and colorID are read
			// without a null check. The card ID is built as "land" plus the land number.
			case "player_owned_land":
				PlayerOwnedLandCmd player_owned_land = (PlayerOwnedLandCmd)message;
				PlayerVO ownerPlr = view.getPlayerByID(player_owned_land.playerID);
				view.showLandBoughtPanel(ownerPlr, player_owned_land.landID, player_owned_land.price);
				CardVO c = view.getPropertyCardByID("land" + player_owned_land.landID, false);
				view.ownLand(ownerPlr.pawnID, ownerPlr.colorID, c);
				SoundUtils.instance.playSound(SoundUtils.CASH_IN, 0f, -1f);
				
				//reset bidding
				view.currentBidderID = 0;
				view.currentBidderUsername = string.Empty;
				view.highestBidderID = 0;
				view.bidHistory = new List<BidItem>();
				
				//Ach
				AchievementsManager.getInstance().checkStations(view.propertyCards);
				// The cheap-auction achievement is checked only for lands bought by the local
				// player.
				if(player_owned_land.playerID == _model.selfPlayerInfo.id) {
					AchievementsManager.getInstance().checkCheapAuctionLand(c, player_owned_land.price);
				}				
				AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);
			break;
			
			// Rebuilds the whole property list from the server's snapshot. Its payload is excluded
			// from the log by skippedCmds.
			case "update_properties":
				UpdatePropertiesCmd update_properties = (UpdatePropertiesCmd)message;
				PlayerPropertiesCmd[] playerProps 	= update_properties.players;
				PropertyCmd[] bankProps				= update_properties.bankProperties;
				
				//general props wipe
				view.propertyCards = new List<CardVO>();
				
				// Properties belonging to an unknown player ID are left out of the rebuilt list.
				foreach(PlayerPropertiesCmd playerProp in playerProps)
				{
					PlayerVO ownerPlayer = view.getPlayerByID(playerProp.playerID);
					if(ownerPlayer == null) {
						Utils.trace("[ERROR] update_properties missing player " + playerProp.playerID);
						continue;
					}
					foreach(PropertyCmd property in playerProp.properties) {
						view.propertyCards.Add(property.toCardVO());
					}
				}
				
				//Bank properties - unowned lands + land houses and hotels
				foreach(PropertyCmd bankLand in bankProps)	
				{
					view.propertyCards.Add(bankLand.toCardVO());
				}
				
				// An ownerID of 0 means the bank owns the card; other cards are colored for their
				// owner and, for lands, given their houses and hotel. Mortgage state is applied to
				// every card.
				foreach(CardVO card in view.propertyCards)
				{
					if(card.ownerID == 0) {
						view.ownBankLand(card);
					} else {
						PlayerVO ownerPlayer = view.getPlayerByID(card.ownerID);
						view.ownLand(ownerPlayer.pawnID, ownerPlayer.colorID, card);
						
						if(card is LandVO) {
							if(((LandVO)card).numHouses > 0 || ((LandVO)card).hasHotel) {
								Utils.trace("[INFO] setHouses " + card.getLandID() + " | " + ((LandVO)card).numHouses + " | " + ((LandVO)card).hasHotel);
							}
						    view.setHouses(card.getLandID(), ((LandVO)card).numHouses, ((LandVO)card).hasHotel);
						}
					}
					
				    view.setMortage(card.getLandID(), card.isMortaged);
				}
			
			break;
			
			// Builds placeholder values that are substituted into the card text. A nameType other
			// than empty or "world" prefixes each lookup key; for example, "city" turns "red2"
			// into "city_red2".
			case "player_chest_card":
				PlayerChestCardCmd player_chest_card = (PlayerChestCardCmd)message;
				SoundUtils.instance.playSound(SoundUtils.FLIP_CARD,0.498f,-1);
				
				Dictionary<string, string> chestDict = new Dictionary<string, string>();
				string chestNsType = _model.nameType != string.Empty && _model.nameType != "world" ? _model.nameType + "_" : string.Empty;
				chestDict.Add("red2", Texts.inst.get(chestNsType + "red2"));
				chestDict.Add("pink3", Texts.inst.get(chestNsType + "yellow3"));
				chestDict.Add("green3", Texts.inst.get(chestNsType + ("blue1")));
				chestDict.Add("train1", Texts.inst.get(chestNsType + ("train1")));
				
				string chestCardText = Texts.inst.get(player_chest_card.cardID, chestDict);
				view.playChestCard(chestCardText);
				
			break;
			// Builds the same placeholder table as the chest card case.
			case "player_chance_card":
				PlayerChanceCardCmd player_chance_card = (PlayerChanceCardCmd)message;
				SoundUtils.instance.playSound(SoundUtils.FLIP_CARD,0.68f,-1);
				
				Dictionary<string, string> chanceDict = new Dictionary<string, string>();
				string chanceNsType = _model.nameType != string.Empty && _model.nameType != "world" ? _model.nameType + "_" : string.Empty;
				chanceDict.Add("red2", Texts.inst.get(chanceNsType + ("red2")));
				chanceDict.Add("pink3", Texts.inst.get(chanceNsType + ("yellow3")));
				chanceDict.Add("green3", Texts.inst.get(chanceNsType + ("blue1")));
				chanceDict.Add("train1", Texts.inst.get(chanceNsType + ("train1")));
				// The shield is shown after 2 seconds only when the immunity card lands on the
				// local player's turn.
				if(player_chance_card.cardID == "chance_immunity" && _model.player != null && view.currentPlayerID == _model.player.playerID) {
					view.StartCoroutine(view.ShowShieldAfter(2f));
				}
				
				string chanceCardText = Texts.inst.get(player_chance_card.cardID, chanceDict);
				view.playLuckCard(chanceCardText);
				
			break;
			case "player_passed_start":
				//nothing
			break;
			// Allows ending the turn; canEnd decides whether the end button shows as able to
			// succeed.
			case "finish_round_please":
				FinishTurnCmd finish_round_please = (FinishTurnCmd)message;
				view.canFinish = true;
				view.finishSuccess = finish_round_please.canEnd;
				view.setEndButton(true, finish_round_please.canEnd);
			break;
			
			case "goto_land":
				GoToLandCmd goto_land = (GoToLandCmd)message;
				PlayerVO movePlayerGL = view.getPlayerByID(goto_land.playerID);
				
				if(movePlayerGL == null) {
					Utils.trace("[ERROR] goto_land player " + goto_land.playerID + " not exist");
					break;
				}
				
				// The pawn steps backward when it moves to cell 10 from a later cell.
				bool isBackward 	= goto_land.landID == 10 && movePlayerGL.placeIndex > 10;
				
				// Receives the current placeIndex before it is updated below, so the animation
				// starts from the departure cell.
				view.StartCoroutine(view.PawnMovement(movePlayerGL, movePlayerGL.placeIndex, goto_land.landID, isBackward, goto_land.isJail));
				
				// Read before placeIndex changes, so card1 is the departure land and card2 the
				// destination; the subway sound plays only when both are stations.
				CardVO card1 	= view.getPropertyCardByID("land" + movePlayerGL.placeIndex, false);
				CardVO card2 	= view.getPropertyCardByID("land" + goto_land.landID, false);
				//extra sound subway
				if(card2 != null && card2.type == "station" && (card1 != null && card1.type == "station")) {
					SoundUtils.instance.playSound(SoundUtils.SUBWAY, 0f, -1);		
				}
				
				movePlayerGL.placeIndex = goto_land.landID;
			break;
			// Moves the pawn the same way goto_land does, but always flags the move as jail and
			// plays no subway sound.
			case "goto_prison":
				GoToLandCmd goto_prison = (GoToLandCmd)message;
				PlayerVO movePlayerJail = view.getPlayerByID(goto_prison.playerID);
				
				if(movePlayerJail == null) {
					Utils.trace("[ERROR] goto_jail player " + goto_prison.playerID + " not exist");
					break;
				}
				
				bool isBackwardToJail 	= goto_prison.landID == 10 && movePlayerJail.placeIndex > 10;
				
				view.StartCoroutine(view.PawnMovement(movePlayerJail, movePlayerJail.placeIndex, goto_prison.landID, isBackwardToJail, true));
				movePlayerJail.placeIndex = goto_prison.landID;
			break;
			
			case "go_back":
				GoBackCmd go_back = (GoBackCmd)message;
	            PlayerVO movePlayerGB = view.getPlayerByID(go_back.playerID);
	            if (movePlayerGB == null)
	            {
	                Utils.trace("[ERROR] goto_land player " + go_back.playerID + " not exist");
	                break;
	            }
	            // go_back always moves the pawn backward and never counts as jail.
	            view.StartCoroutine(view.PawnMovement(movePlayerGB, movePlayerGB.placeIndex, go_back.landID, true, false));
	            movePlayerGB.placeIndex = go_back.landID;
			break;
			
			// A zero bid still goes into the history but leaves the highest bid unchanged. Both
			// IDs must resolve, because their usernames are read without a null check.
			case "player_bid":
				PlayerBidCmd player_bid = (PlayerBidCmd)message;
				PlayerVO bidPlayer = view.getPlayerByID(player_bid.playerID);
				
				for(int i=0; i<view.bidHistory.Count; i++) view.bidHistory[i].isLast = false;
				
				view.currentBidderID = player_bid.currentBidderID;
				view.currentBidderUsername = view.getPlayerByID(player_bid.currentBidderID).username;
				if(player_bid.bid > 0) {
					view.highestBid = player_bid.bid;
					view.highestBidderID = player_bid.playerID;
				}
				view.bidHistory.Add(new BidItem(bidPlayer.username, player_bid.bid, true, DateTime.Now));
				// Sorts newest first by local receive time, and only the entry just added is
				// flagged isLast.
				view.bidHistory.Sort((x,y) => DateTime.Compare(y.bidTime, x.bidTime));
				
				view.showBidPanel(player_bid.landID);
				
	            // In pass-to-player mode, the device is handed to the next bidder.
	            if (_model.mode == ModelLocator.PASS_TO_PLAYER) {
					view.showPassToPlayerPanel(view.getPlayerByID(player_bid.currentBidderID));
				}
				
			break;
			
			case "bid_land_response":
			break;
			
			case "give_land_response":
			
			break;
			
			// Flags every property card whose land ID appears in give or get and clears the flag
			// on all others. For example, give [1,3] with get [5] selects lands 1, 3 and 5 only.
			case "offer":
				OfferCmd offerCmd = (OfferCmd)message;
				PlayerVO toPlayer = view.getPlayerByID(offerCmd.fromPlayer);
				PlayerVO fromPlayer = view.getPlayerByID(offerCmd.toPlayer);
				fromPlayer.tradeMoney = offerCmd.pay;
				toPlayer.tradeMoney = offerCmd.receive;
				foreach(CardVO item in view.propertyCards)
				{
					item.tradeSelected = false;
					foreach(int numLandId in offerCmd.give)
					{
						if(item.getLandID() == numLandId) item.tradeSelected = true;
					}
					
					foreach(int numLandId in offerCmd.get)
					{
						if(item.getLandID() == numLandId) item.tradeSelected = true;
					}
					
				}
				view.showTradePanel(toPlayer, fromPlayer, true, false, null);
				if(_model.mode == ModelLocator.PASS_TO_PLAYER) {
					view.showPassToPlayerPanel(_model.player);
				}
			break;
			
			// Cards listed in offererGive get ownerID set to offererID, and cards in offeredGive
			// get offeredID. Missing cards are logged and skipped, and both players must resolve
			// or nothing changes.
			case "trade_over":
				TradeOverCmd trade_over = (TradeOverCmd)message;
				PlayerVO offerer = view.getPlayerByID(trade_over.offererID);
				PlayerVO offered = view.getPlayerByID(trade_over.offeredID);
				if(offerer == null || offered == null) {
					Utils.trace("No offerer or orrered. " + trade_over.offererID + " | " + trade_over.offeredID);
					break;
				}
				offerer.tradeMoney = trade_over.offererPay;
				offered.tradeMoney = trade_over.offeredPay;
				List<CardVO> switchedCards = new List<CardVO>();
				
				foreach(int numLandId in trade_over.offererGive)
				{
					CardVO card = view.getPropertyCardByID("land" + numLandId, true);
					if(card == null) 
					{
						Utils.trace("No card #0 " + numLandId);
						continue;
					}
					card.tradeSelected = true;
					card.ownerID = trade_over.offererID;
					switchedCards.Add(card);
				}
				foreach(int numLandId in trade_over.offeredGive)
				{
					CardVO card = view.getPropertyCardByID("land" + numLandId, true);
					if(card == null) 
					{
						Utils.trace("No card #1 " + numLandId);
						continue;
					}
					card.tradeSelected = true;
					card.ownerID = trade_over.offeredID;
					switchedCards.Add(card);
				}
				
				SoundUtils.instance.playSound(SoundUtils.CASH_IN, 0f, -1);
				
				//Back to finish
				if(_model.player != null && _model.player.money > 0 && view.canFinish && !view.finishSuccess && view.currentPlayerID == _model.player.playerID)
				{
					view.finishSuccess = _model.player.money >= 0;
					view.setEndButton(true, view.finishSuccess);
				}
				
				
				view.showTradePanel(offerer, offered, true, true, switchedCards);
				// Station and monopoly achievements are rechecked because land ownership just
				// changed.
				AchievementsManager.getInstance().checkStations(view.propertyCards);
				AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);
			break;
			
			// Acceptance closes the panels. Rejection shows who declined and unlocks the trade
			// panel's controls so the offer can be edited.
			case "offer_response":
				OfferResponseCmd offerResponse = (OfferResponseCmd)message;
				
				PlayerVO chooser = view.getPlayerByID(offerResponse.playerID);
				
				if(offerResponse.accept == true) {
					view.removePanels();
				}else{
					if(chooser == null) {
						Utils.trace("[ERROR]offer response plr not found: " + offerResponse.playerID);
						break;
					}
					ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(chooser.username + ' ' + Texts.inst.get("denied your offer"));
					if(view.tradePanel != null) {
						view.tradePanel.GetComponent<TradePanel>().enableControls();
					}
				}
			break;
			
			// Closes panels for every client that is neither offerer nor offered, and for any
			// client with no local player set.
			case "offer_response_others":
				OfferOthersCmd offer_response_others = (OfferOthersCmd)message;
				
				if(_model.player == null || (offer_response_others.offererID != _model.player.playerID && offer_response_others.offeredID != _model.player.playerID)) {
					view.removePanels();
				}
			break;
			
			// Any non-zero error code closes the open panels.
			case "offer_trade_response":
				if(message.errorCode != 0) {
					view.removePanels();
				}
				
				break;
			
			// Error code 5 replaces any visible popup with the money message; success moves the
			// tutorial forward.
			case "build_response":
				if(message.errorCode == 5) {
					ElnovexSingleton<Elnovex.PopupManager>.instance.HidePopup();
					ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Not enough money"));
				}
				
				if(message.errorCode == 0)
				{
				    if (view.tutorialMode && view.tutorial != null)
					{
					    view.tutorial.houseBuilt();
					}
				}
			break;
			
			
			// A turn end blocked earlier is re-evaluated after a sale with positive money. A
			// non-double last roll enables the end button. A double, for example 3 and 3, hides
			// the dice and brings the roll button back instead.
			case "sell_response":
				if(_model.player.money > 0 && view.canFinish && !view.finishSuccess)
				{
					if(view.lastDice1Value != view.lastDice2Value) {
						view.finishSuccess = _model.player.money >= 0;
						view.setEndButton(view.canFinish, view.finishSuccess);
					} else {
						view.hideDices();
						view.rollButtonImage.SetActive(true);
						view.canFinish = false;
						view.setEndButton(false, false);
					}
				}
			break;
			
			// Uses the same turn-end re-evaluation as sell_response, and plays the mortgage or
			// unmortgage sound only when the error code is 0.
			case "mortage_response":
				MortageResponseCmd mortage_response = (MortageResponseCmd)message;
				view.updateForSaleAndAuctionPanels();
				
				if(_model.player.money > 0 && view.canFinish && !view.finishSuccess) {
					if(view.lastDice1Value != view.lastDice2Value) {
						view.finishSuccess = _model.player.money >= 0;
						view.setEndButton(view.canFinish, view.finishSuccess);
					} else {
						view.hideDices();
						view.rollButtonImage.SetActive(true);
						view.canFinish = false;
						view.setEndButton(false, false);
					}
				}
				
				if(message.errorCode == 0) {
					if (mortage_response.mortaging) {
						SoundUtils.instance.playSound(SoundUtils.MORTGAGE, 0f, -1);
					} else {
						SoundUtils.instance.playSound(SoundUtils.UNMORTGAGE, 0f, -1);
					}
				}
				
			break;
			
			// Chat entries built here use the same *** marker that the chat room msg case filters
			// out of incoming chat.
			case "player_built":
				PlayerBuiltCmd playerBuilt = (PlayerBuiltCmd)message;
				
				PlayerVO thePlayer = view.getPlayerByID(playerBuilt.playerID);
				string theUsername = thePlayer == null ? string.Empty : thePlayer.username;
				
				SoundUtils.instance.playSound(SoundUtils.BUILD, 0f, -1);
				view.chatMessages.Add("***" + theUsername + " " + Texts.inst.get("just build house") + "***");
				
			break;
			
			case "player_sold":
				PlayerSoldCmd playerSold = (PlayerSoldCmd)message;
				
				PlayerVO thePlayer2 = view.getPlayerByID(playerSold.playerID);
				string theUsername2 = thePlayer2 == null ? string.Empty : thePlayer2.username;
				
				SoundUtils.instance.playSound(SoundUtils.SELL, 0f, -1);
				view.chatMessages.Add("***" + theUsername2 + " " + Texts.inst.get("just sold house") + "***");
				
			break;
			
			// An unknown player is logged and the panel and sound are skipped.
			case "player_mortaged":
				PlayerMortagedCmd playerMortagedCmd = (PlayerMortagedCmd)message;
				
				PlayerVO plr = view.getPlayerByID(playerMortagedCmd.playerID);
				
				bool mortaging = playerMortagedCmd.mortaging;
				
				if(plr == null) {
					Utils.trace("[ERROR] mortgage player not found: " + playerMortagedCmd.playerID);
					break;
				}
				
				view.showMortagePanel(plr, playerMortagedCmd.landID, mortaging);
				
				if (mortaging) {
					SoundUtils.instance.playSound(SoundUtils.MORTGAGE, 0f, -1);
				} else {
					SoundUtils.instance.playSound(SoundUtils.UNMORTGAGE, 0f, -1);
				}
			break;
			
	        // Marks the player bankrupt directly, separately from update_money, which does so only
	        // when its flag changes.
	        case "player_bankrupcy":
	            PlayerBankrupcyCmd playerBankrupcyCmd = (PlayerBankrupcyCmd)message;
	            PlayerVO bankruptPlr = view.getPlayerByID(playerBankrupcyCmd.playerID);
	            view.bankruptPlayer(bankruptPlr);
	            break;
	        // Incoming text that contains *** is discarded. Other text is stored as "name (time):
	        // text", with an empty name for an unknown sender.
	        case "chat room msg":
	            ChatRoomCmd chatMsg = (ChatRoomCmd)message;
	            int senderID = chatMsg.sender;
	            string messageString = chatMsg.message;
	            if (messageString.IndexOf("***") > -1)
	            {
	                break;
	            }
	            PlayerVO thePlayer3 = view.getPlayerByID(senderID);
	            string theUsername3 = thePlayer3 == null ? string.Empty : thePlayer3.username;
	            string chatText = theUsername3 + " (" + Utils.getTimeStampString() + "): " + messageString;
	            view.chatMessages.Add(chatText);
	            // With the chat panel open and chat enabled, the line goes to the board; otherwise
	            // it shows as a balloon on the sender's panel. Any exception from these lookups,
	            // including a null sender in the balloon path, is logged, and the message stays in
	            // chatMessages.
	            try
	            {
	                //If manual panel is activated
	                if (view.chatPanel.activeSelf && view.chatEnabled) {
						Text chatBoard = view.chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
						chatBoard.text += chatText + "\n";
						view.updateChatScroll();
					} else
					{
					    GameObject playerView = view.playerViews[thePlayer3.viewID];
					    if (playerView != null && view.chatEnabled)
					    {
					        GameObject chatBaloonActivator = Utils.FindInactiveGameObject(playerView, "ChatBaloon").gameObject;
					        ChatBaloonMono chatBaloonMono = chatBaloonActivator.GetComponent<ChatBaloonMono>();
					        chatBaloonMono.FadeIn(messageString);
					    }
					}
	            }
	            catch (System.Exception e)
	            {
	                Utils.trace("ChatException: " + e.Message + "|" + e.StackTrace);
	            }
	           
	            break;
				
				// Offers a choice between the last two dice; when they match, for example 4 and 4,
				// the second die is hidden. The sum row shows dice 2 on the left and dice 1 on the
				// right.
				case "choose_dice_please":
					GameObject dice2Obj = view.chooseDicePanel.transform.Find("Panel/Dice2").gameObject;
					
					dice2Obj.SetActive(true);
					dice2Obj.SetActive(view.lastDice2Value != view.lastDice1Value);
					
					view.chooseDicePanel.transform.Find("Panel/Dice1/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice1Value);
					view.chooseDicePanel.transform.Find("Panel/Dice2/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice2Value);
					
					view.chooseDicePanel.transform.Find("Panel/DiceSum/Left").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice2Value);
					view.chooseDicePanel.transform.Find("Panel/DiceSum/Right").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice1Value);
					
					view.chooseDicePanel.SetActive(true);
					
					// Only multiplayer and Bluetooth games run the 6.9 second bar and close the
					// panel after 6 seconds; other modes leave it open.
					if(_model.mode == ModelLocator.MULTIPLAYER || _model.mode == ModelLocator.BLUETOOTH) {
						GameObject barImgObject = view.chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;
						GreenBarMono barMono = barImgObject.GetComponent<GreenBarMono>();
	                    barMono.start(6.9f);
						view.StartCoroutine(view.HidePanelAfter(6f, view.chooseDicePanel));
					}
					
				break;
				
				// Opens the wheel prompt; the result arrives later as player_wheeled.
				case "wheel_please":
					view.showWheel();
				break;
				
				case "shoot_please":
					view.showShoot();
				break;
				
				case "wheel_response":
					//nothing - just sent the request
					Utils.trace("[INFO] wheel resp: " + message.errorCode);
				break;
				
				// Passes the server's wheel index and percentage through to the view's animation.
				case "player_wheeled":
					PlayerWheeled playerWheeled = (PlayerWheeled)message;
					Utils.trace("[INFO] player wheeled: " + playerWheeled.index);
					view.playerWheeled(playerWheeled.index, playerWheeled.percentage);
				break;
				
				case "player_shooted":
					PlayerShooted playerShooted = (PlayerShooted)message;
					view.playerShooted(playerShooted.isAlive, playerShooted.numBullets);
				break;
				
				// Lets the player pick a tornado target from the lands the server sends.
				case "tornado_please":
					TornadoPlease tornadoPlease = (TornadoPlease)message;
					view.selectTornadoHit(tornadoPlease.lands);
				break;
				
			case "hit_response":
				//we need an activate button here
			break;
			
			case "tornado":
				Tornado tornado = (Tornado)message;
				SoundUtils.instance.playSound(SoundUtils.TORNADO, 0f, -1);
				view.playTornado(tornado.landID);
				break;
				
			// Adds the shield as a second material and sets immunityActive, so the next
			// current_player_turn removes it. Nothing happens without both a known player and a
			// shield material.
			case "immunity":
				ImmunityCmd immunity = (ImmunityCmd)message;
				
		        PlayerVO immunityOwner = view.getPlayerByID(immunity.playerID);
	          
				if (immunityOwner != null && view.shieldMaterial != null)
		        {
					bool pawnEmpty = immunityOwner.pawnID == string.Empty || immunityOwner.pawnID == null;
					
					if(pawnEmpty) {
						GameObject myPawn = view.playerPawns[immunityOwner.colorID];
						Material pawnMaterial = myPawn.GetComponent<Renderer>().materials[0];
						myPawn.GetComponent<Renderer>().materials = new Material[] { pawnMaterial, view.shieldMaterial };
					} else {
						GameObject myPawn = view.playerPawns[immunityOwner.pawnID];
						Material pawnMaterial = myPawn.GetComponentInChildren<Renderer>().materials[0];
						myPawn.GetComponentInChildren<Renderer>().materials = new Material[] { pawnMaterial, view.shieldMaterial };
					}
		            immunityOwner.immunityActive = true;
					SoundUtils.instance.playSound(SoundUtils.IMMUNITY, 0f, -1);
		        }
			
			break;
			
			case "immune_response":
			
			break;
			case "olympics_select":
				OlympicSelectCmd olympicSelectCmd = (OlympicSelectCmd)message;
				view.selectOlympics(olympicSelectCmd.lands);
			break;
			
			case "olympics_response":
				//nothing
			break;
			
			// Clears the previous Olympics marker before placing the new one.
			case "olympics":
				OlympicsCmd olympicsCmd = (OlympicsCmd)message;
				view.clearOlympics();
				view.setOlympics(olympicsCmd.landID);
			break;
			
			// The sound plays for everyone, but coins are deducted only on the sender's own client
			// when in-app purchases are enabled. The coin display refreshes only if the extras
			// panel is open.
			case "joke_sound":
				JokeCmd jokeCmd = (JokeCmd)message;
				SoundUtils.instance.playSound(jokeCmd.soundID, 0f, -1);
				if(jokeCmd.sender == _model.selfPlayerInfo.id && Config.ENABLE_IAP) {
					_model.numCoins -= jokeCmd.cost;
					
					if(view.extrasPanel.activeSelf) {
						ExtrasPanelMono yp = view.extrasPanel.transform.Find("YellowPanel").GetComponent<ExtrasPanelMono>();
						yp.updateCoins();
					}
				}
			break;
	
			// All seven result arrays are reversed in place, so after reversing, index 0 is
			// treated as the winner. For example, gameOverOrder [5,9,2] becomes [2,9,5], and
			// player 2 is passed as the winner.
			case "game_over":
				GameOverCmd gameOverCmd = (GameOverCmd)message;
				//Sound cue here as well
				int[] positions = gameOverCmd.gameOverOrder;
				int[] money = gameOverCmd.moneys;
				int[] worths = gameOverCmd.worths;
				int[] doubles = gameOverCmd.doublesrolled;
				int[] jails = gameOverCmd.jailvisits;
				int[] rents = gameOverCmd.rentspaid;
				int[] rentsReceived = gameOverCmd.rentsreceived;
				int time = gameOverCmd.playTimeSecs;
				view.currentPlayerID = 0;
				
				view.removePanels();
				view.hideDices();
				Array.Reverse(positions);
				Array.Reverse(money);
				Array.Reverse(worths);
				Array.Reverse(doubles);
				Array.Reverse(jails);
				Array.Reverse(rents);
				Array.Reverse(rentsReceived);
				
				view.showGameOverPanel(positions, money, worths, doubles, jails, rents, rentsReceived, time);
				SoundUtils.instance.playSound(SoundUtils.GAME_OVER, 0f, -1);
				// From here on, user_left and user_joined add chat lines only and set no status
				// text.
				view.gameOver = true;
				
				//GameOver
				if(positions != null && positions.Length > 1)//should be
				{
					PlayerVO winnerPlr = view.getPlayerByID(positions[0]);
					if(winnerPlr != null) {
						AchievementsManager.getInstance().gameOver(positions[0] == _model.selfPlayerInfo.id, winnerPlr.money);
					}
				}
				
			break;
			
			// Resumes the current turn with the server's seconds truncated to an int, for example
			// 12.7 becomes 12. It needs the current player from an earlier current_player_turn.
			case "restore_player":
				RestorePlayerCmd restorePlayerCmd = (RestorePlayerCmd)message;
				double sec = restorePlayerCmd.time;
				
				PlayerVO currPlr = view.getPlayerByID(view.currentPlayerID);
				if(currPlr == null) {
					Utils.trace("[ERROR] Restore can't set turn - current player cmd was not received");
					break;
				}
				view.setTurn(currPlr, (int) sec);
				
				if(restorePlayerCmd.hasImmunity) {
					if(_model.player != null) _model.player.hasImmunity = true;
					view.immunityButton.SetActive(true);
				    // The immunity button is clickable only while the roll button is visible on
				    // the local player's turn.
				    view.immunityButton.GetComponent<Button>().interactable = view.rollButtonImage.activeSelf
				        && _model.player != null
				        && view.currentPlayerID == _model.player.playerID;
				}
			break;
			
			case "user_left":
				UserLeftCmd userLeftCmd = (UserLeftCmd)message;
				string userLeftReason = userLeftCmd.reason;
				PlayerVO userLeftPlr = view.getPlayerByID(userLeftCmd.playerID);
				
				// No status is shown after game over or for the local player; this reads
				// _model.player without a null check. The reason "socket end" selects the
				// disconnected text, and any other reason selects "left".
				if(userLeftPlr != null && !view.gameOver && userLeftPlr.playerID != _model.player.playerID) {
					string reason = userLeftReason == "socket end" ? "was disconnected" : "left";
					
					string status = userLeftPlr.username + " " + Texts.inst.get(reason);
					view.SetStatus(status);
				}
				
				// The chat line is always added, with "X" standing in for an unknown player.
				string userLeftUserName = userLeftPlr == null ? "X" : userLeftPlr.username;
				
				view.chatMessages.Add("System: (" + Utils.getTimeStampString() + "): " + userLeftUserName + " " + Texts.inst.get("left"));
				
			break;
			
			// Shows an entered status for a known player before game over and always logs a chat
			// line, with "X" for an unknown player.
			case "user_joined":
				UserJoinedCmd userJoinedCmd = (UserJoinedCmd)message;
				PlayerVO userJoinedPlr = view.getPlayerByID(userJoinedCmd.playerID);
				
				if(userJoinedPlr != null && !view.gameOver) {
					string status = userJoinedPlr.username + " " + Texts.inst.get("entered");
					view.SetStatus(status);
				}
				
				string userJoinedUserName = userJoinedPlr == null ? "X" : userJoinedPlr.username;
				view.chatMessages.Add("System: (" + Utils.getTimeStampString() + "): " + userJoinedUserName + " " + Texts.inst.get("entered"));
			break;
			}
		}
	}
}
