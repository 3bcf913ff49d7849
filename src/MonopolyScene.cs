/*
 * Runs one board-game scene: Start reads the scene parameters, picks one of four modes (robots,
 * pass-to-player, Bluetooth, online) and then either builds a local SinglePlayerController and
 * starts or restores a game after a delay, or registers a packet handler and sends a ready message
 * to the server. The click handlers for building, selling, mortgaging, redeeming and travelling
 * all follow one pattern: open a panel, gray every board box, clear every action flag, raise one
 * flag and light up only the listed lands; the close handlers undo this with enableLands.
 * Everything else updates player panels and board props (money text, particles, olympics marker,
 * parking sign, bankrupt state) through the shared playerViews and playerPawns dictionaries and
 * the boxes and cells arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.Server;
using Elnovex;
using FireSocket;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using FireSocket.Packets;

/// <summary>
/// Monopoly scene.
/// </summary>
public partial class MonopolyScene : OblalinMonoBehaviour
{
	/// <summary>
	/// Pushes the two dice 5.5 units apart along x, one each way, when the isSpeedDice field is
	/// set. The offset is added to the current position, so a second call moves them a further 5.5
	/// units each.
	/// </summary>
	public void setupSpeedDice()
	{
		if (isSpeedDice)
		{
			diceTransform1.transform.position -= new Vector3(5.5f, 0f, 0f);
			diceTransform2.transform.position += new Vector3(5.5f, 0f, 0f);
		}
	}
	
	void Start()
	{	
		// The command handler and the model call back into this scene through these view
		// references, so they are set before any packet or controller can send anything.
		_commandHandler.view = this;
		_model.view = this;
        
		EasyTimer.CurrentViewIndex++;
        
		// for testing, so unity runs in background
		Application.runInBackground = true;
		
		// With isSinglePlayer "true", isRobots picks between SINGLE_PLAYER and PASS_TO_PLAYER;
		// otherwise isBluetoothGame picks BLUETOOTH, and anything else is MULTIPLAYER.
		_model.seatedOut = false;
		if (Scenes.getParam("isSinglePlayer") == "true")
		{
			_model.mode = (Scenes.getParam("isRobots") == "true") ? ModelLocator.SINGLE_PLAYER : ModelLocator.PASS_TO_PLAYER;
		}
		else if (Scenes.getParam("isBluetoothGame") == "true")
		{
			_model.mode = ModelLocator.BLUETOOTH;
		}
		else
		{
			_model.mode = ModelLocator.MULTIPLAYER;
		}
		
		if (Scenes.getParam("tutorialMode") == "true")
		{
			tutorialMode = true;
			tutorial = new Tutorial();
		}
		
		
		// Packets left over from an earlier scene are dropped by replacing the queue with a new
		// empty list rather than replaying them into this game.
		if (_commandsQueue.Count > 0)
		{
			Utils.trace("[WARNING]MonopolyScene: GAME QUEUE NOT EMPTY. has "+_commandsQueue.Count + " elements. 0 is " + _commandsQueue[0].name);
			
			_commandsQueue = new ThreadSafeList<GamePacket>();
		}
		
		if ((_model.mode == ModelLocator.SINGLE_PLAYER) || (this._model.mode == ModelLocator.PASS_TO_PLAYER))
		{
			// A restoreGame value of five characters or fewer counts as no saved game. This early
			// parse runs only to copy the map name into gameType before setupUI runs; a parse
			// failure is swallowed and gameType keeps its earlier value.
			if (Scenes.getParam("restoreGame").Length > 5)
			{
				try
				{
					string serializedState = Scenes.getParam("restoreGame");
					GameState state = (GameState) WrapSerializer.DeserializeObject(serializedState, typeof(GameState));
					
					_model.gameType = state.mapName;
				}
				catch (Exception) {}
			}
		}
		
		setupUI();
		Utils.trace("[INFO] SetupUI finished");
		
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		SoundUtils.instance.mute();
		stopIntroMusic();
		
		
		// The second argument false asks for windowed mode. Mac gets 1024x576, steam keeps its
		// current resolution and other desktop builds get 1280x720.
		if (Utils.isDesktop())
		{
			if (Config.OS == "mac")
			{
				Screen.SetResolution (1024, 576, false);
			}
			else if (Config.OS != "steam")
			{
				Screen.SetResolution (1280, 720, false);
			}
			
			// because in desktop unity doesn't generate shadows
			GameObject light = GameObject.Find("Global Directional Light");
			GameObject diceLights = GameObject.Find("Dices Directional light");
			
			light.GetComponent<Light>().intensity = 1.3f;
			diceLights.GetComponent<Light>().intensity = 0.6f;
			
			diceLights.transform.localEulerAngles = new Vector3(327.8f, diceLights.transform.localEulerAngles.y, diceLights.transform.localEulerAngles.z);
		}
		
		if (Config.OS == "apple")
		{
		}
		
		RollGenerator.resetTutorial();
		
		if ((_model.mode == ModelLocator.SINGLE_PLAYER) || (this._model.mode == ModelLocator.PASS_TO_PLAYER))
		{
			bool isRobots             = (Scenes.getParam("isRobots")             == "true");
			// The local modes read all of their settings from string scene parameters; a flag is
			// true only when its parameter is exactly "true".
			int ptpAddRobots          = Utils.parseInt(Scenes.getParam("ptpAddRobots"));
			bool isRestored           = (Scenes.getParam("restoreGame")          != string.Empty  &&  Scenes.getParam("restoreGame").Length > 5);	// duer to SceneInit check for existing game. Empty state contains more than 2000 characters
			string playerName         = Scenes.getParam("playerName");
			bool rentInJail           = (Scenes.getParam("rentInJail")           != string.Empty  &&  Scenes.getParam("rentInJail")           == "true");
			bool parkingPays          = (Scenes.getParam("parkingPays")          != string.Empty  &&  Scenes.getParam("parkingPays")          == "true");
			bool preboughtLands       = (Scenes.getParam("preboughtLands")       != string.Empty  &&  Scenes.getParam("preboughtLands")       == "true");
			bool isSpeedDice          = (Scenes.getParam("speedDice")            != string.Empty  &&  Scenes.getParam("speedDice")            == "true");
			bool isFastMode           = (Scenes.getParam("fastMode")             != string.Empty  &&  Scenes.getParam("fastMode")             == "true");
			// robotLevels is a '|'-separated list, e.g. "1|3" gives the parts "1" and "3"; an
			// empty parameter leaves rLevels null, so the shared default is used.
			int[] rLevels             = ( Scenes.getParam("robotLevels")         != string.Empty) ? Utils.toIntArray(Scenes.getParam("robotLevels").Split('|')) : null;
			
			int numPlayers            = Utils.parseInt(Scenes.getParam("numPlayers"));
			int startMoney            = Utils.parseInt(Scenes.getParam("startMoney"));
			
			GameState gameState = null;
			// If the saved state cannot be parsed, isRestored is cleared and the code below starts
			// a new game from the scene parameters instead.
			if (isRestored)
			{
				try
				{
					String serializedState = Scenes.getParam("restoreGame");
					gameState = (GameState) WrapSerializer.DeserializeObject(serializedState, typeof(GameState));
				}
				catch (Exception e)
				{
					Utils.trace("Parse exception " + e.Message);
					isRestored = false;
				}
			}
			
			// Each added robot in pass-to-player gets level 2, e.g. ptpAddRobots 3 gives {2, 2,
			// 2}. Values above 4 match no branch and leave robotLevels unchanged.
			if (ptpAddRobots > 0)
			{
				if (ptpAddRobots == 1)
					SinglePlayerServer.robotLevels = new int[] { 2 };
				if (ptpAddRobots == 2)
					SinglePlayerServer.robotLevels = new int[] { 2, 2 };
				if (ptpAddRobots == 3)
					SinglePlayerServer.robotLevels = new int[] { 2, 2, 2 };
				if (ptpAddRobots == 4)
					SinglePlayerServer.robotLevels = new int[] { 2, 2, 2, 2 };
			}
			
			// In robots mode an explicit level list replaces whatever robotLevels held before.
			if (isRobots  &&  rLevels != null)
			{
				SinglePlayerServer.robotLevels = rLevels;
			}
			
			// Example: robots mode with robotLevels "1|3" gives 2 robots. In pass-to-player the
			// count is ptpAddRobots itself. In robots mode without levels the count is the length
			// of the static robotLevels as it was left before.
			int numRobots = isRobots ? SinglePlayerServer.robotLevels.Length : ptpAddRobots;
			
			
			if (isRestored)
			{
				// On restore, player count and start money come from the saved state and every
				// rule flag is passed as false; the full state is applied by restoreGame one
				// second later.
				_singlePlayerController = new SinglePlayerController (!isRobots, false, _commandHandler, gameState.players.Length, numRobots, gameState.startMoney, false, false, false, false, false);
				_singlePlayerController.tutorialMode = this.tutorialMode;
				
				// Pass-to-player gets the passTo handler for handing the device between players.
				// Robots mode copies the chosen pawn and dice onto the local player's extras, and
				// does so only when a choice exists and self and extras are present.
				if (!isRobots)
				{
					_singlePlayerController.passClientHandler = passTo;
				}
				else
				{
					if (_model.selectedPawn.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;
					}
					if (_model.selectedDice.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.dice = _model.selectedDice;
					}
				}
				// Local modes always give the device's own player the fixed id of the local
				// server.
				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				
				StartCoroutine(RestoreTheGame(gameState));
			}
			else
			{
				// The player name is applied only in robots mode and only when one was given;
				// otherwise soloPlayerName keeps its earlier value.
				if ( isRobots  &&  playerName!= string.Empty )
				{
					SinglePlayerServer.soloPlayerName = playerName;
				}
                
				_singlePlayerController = new SinglePlayerController (!isRobots, false, _commandHandler, numPlayers, numRobots, startMoney, rentInJail, parkingPays, preboughtLands, isFastMode, isSpeedDice);
				_singlePlayerController.tutorialMode = this.tutorialMode;
				
				// Pass-to-player assigns each seat its pawn from selectedPawnsPNP before the
				// delayed start.
				if (!isRobots)
				{ // auto start
					_singlePlayerController.passClientHandler = passTo;
					_singlePlayerController.setPlayerPawns(_model.selectedPawnsPNP);
				}
				else
				{
					if (_model.selectedPawn.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;
					}
					if (_model.selectedDice.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.dice = _model.selectedDice;
					}
				}
				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				
				StartCoroutine(StartTheGame());
			}
		}
		else if (_model.mode == ModelLocator.BLUETOOTH)
		{
			// A Bluetooth restore needs isBluetoothRestore "true" and a saved state longer than
			// five characters.
			bool isBTRestored  = (Scenes.getParam("isBluetoothRestore") == "true"  &&  Scenes.getParam("restoreGame") != string.Empty  &&  Scenes.getParam("restoreGame").Length > 5);	// duer to SceneInit check for existing game. Empty state contains more than 2000 characters
			
			string playerName          = Scenes.getParam("playerName");
			bool rentInJail            = (Scenes.getParam("rentInJail")         != string.Empty  &&  Scenes.getParam("rentInJail")         == "true");
			bool parkingPays           = (Scenes.getParam("parkingPays")        != string.Empty  &&  Scenes.getParam("parkingPays")        == "true");
			bool preboughtLands        = (Scenes.getParam("preboughtLands")     != string.Empty  &&  Scenes.getParam("preboughtLands")     == "true");
			bool isFastMode            = (Scenes.getParam("fastMode")           != string.Empty  &&  Scenes.getParam("fastMode")           == "true");
			bool isSpeedDice           = (Scenes.getParam("speedDice")          != string.Empty  &&  Scenes.getParam("speedDice")          == "true");
			int startMoney             = Utils.parseInt(Scenes.getParam("startMoney"));
			// btAddRobots maps to robot levels the same way as ptpAddRobots: 1 to 4 robots at
			// level 2 each.
			int btAddRobots            = Utils.parseInt(Scenes.getParam("btAddRobots"));
			
			GameState gameState = null;
			if (isBTRestored)
			{
				try
				{
					string serializedState = Scenes.getParam("restoreGame");
					gameState = (GameState) WrapSerializer.DeserializeObject(serializedState, typeof(GameState));
				}
				catch (Exception e)
				{
					Utils.trace("[BT] Parse exception " + e.Message);
					isBTRestored = false;
				}
			}
			
			
			if (btAddRobots > 0)
			{
				if (btAddRobots == 1)
					SinglePlayerServer.robotLevels = new int[] { 2 };
				if (btAddRobots == 2)
					SinglePlayerServer.robotLevels = new int[] { 2, 2 };
				if (btAddRobots == 3)
					SinglePlayerServer.robotLevels = new int[] { 2, 2, 2 };
				if (btAddRobots == 4)
					SinglePlayerServer.robotLevels = new int[] { 2, 2, 2, 2 };
			}
			
			
			// The lambda captures gameState and isBTRestored, so it sees the parse result from
			// above. On the host, "bt_game_ready" marks the sending device ready and waits until
			// every device returned by getAllDevices(true) is ready before it starts or restores.
			// A repeated ready from the same device counts once. An unknown playerID throws
			// KeyNotFoundException.
			_model.bluetoothManager.onGameCommand = delegate(string cmdName, object message, int playerID)
														{
															if (cmdName == "bt_game_ready")
															{
																Dictionary<int, BTDevice> devices = _model.bluetoothManager.getAllDevices(true);
																
																BTDevice device = devices[playerID];
																device.ready = true;
																int readyNum = 0;
																foreach (KeyValuePair<int, BTDevice> kvp in devices)
																{
																	if (kvp.Value.ready)
																	{
																		readyNum ++;
																	}
																}
																if (readyNum == devices.Count)
																{
																	// A state that failed to parse or is too short left
																	// isBTRestored false, and the host built a new game.
																	if (isBTRestored)
																	{
																		this.StartCoroutine(RestoreTheGame(gameState));
																	}
																	else
																	{
																		_singlePlayerController.startGame();
																	}
																}
																
																return;
															}
															
															// don't forget host, he's playerID 1. No matter in this case
															if (Scenes.getParam("iHost") == "true")
															{
																_singlePlayerController.handleCommand(playerID, cmdName, (OutPacketMessage) message);
															}
															else
															{
																_commandHandler.handleCommand(cmdName, (Message) message, 1);
															}
														};
			
			// Only the host holds the controller, so only the host leaves and saves the game under
			// "savedBTGame1". Every device whose game is not over shows the popup, and any button
			// returns to InitScene.
			_model.bluetoothManager.onDisconnect = delegate()
			                                        {
			                                        	if (Scenes.getParam("iHost") == "true")
			                                        	{
			                                        		leaveGame();
			                                        		
			                                        		PlayerPrefs.SetString("savedBTGame1", _singlePlayerController.save());
			                                        	}
			                                        	
			                                        	if (!this.gameOver)
			                                        	{
			                                        		PopupManager.instance.ShowPopup(Texts.inst.get("Bluetooth connection dropped. The game was saved"), 
			                                        		                                delegate(int buttonIndex)
			                                        		                                {
			                                        		                                	Scenes.Load("InitScene", "showAds", "true");
			                                        		                                });
			                                        	}
			
			                                        };
			
			
			// The host runs the game locally and the other devices are added as players from the
			// Bluetooth device list; the two branches differ only in how the controller is built.
			if (Scenes.getParam("iHost") == "true")
			{
				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				_model.selfPlayerInfo.nickname = playerName;
				
				Dictionary<int, Oblalin.Server.BTDevice> devices = _model.bluetoothManager.getAllDevices(false);
				
				if (isBTRestored)
				{
					// A restored Bluetooth game takes its robot count from the saved state. Player
					// count and start money are passed as 0, and the state itself is applied once
					// every device has reported ready.
					_singlePlayerController = new SinglePlayerController(false, true, _commandHandler, 0, gameState.numRobots, 0, false, false, false, false, false);
					_singlePlayerController.setBluetoothPlayers(devices);
					if (_model.selectedPawn.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;
					}
					if (_model.selectedDice.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.dice = _model.selectedDice;
					}
					
					// Telling participants the game is starting, with the map name, is what leads
					// a client to reach the branch below and send "bt_game_ready".
					_model.bluetoothManager.sendToParticipants("bt_game_starting", new BluetoothGameStarting(_model.gameType));
				}
				else
				{
					// The devices dictionary must contain the host's own id; it is renamed to the
					// host's nickname before the controller reads the list.
					devices[SinglePlayerServer.PLAYER_ID].name = _model.selfPlayerInfo.nickname;
					_singlePlayerController = new SinglePlayerController(false, true, _commandHandler, devices.Count, btAddRobots, startMoney, rentInJail, parkingPays, preboughtLands, isFastMode, isSpeedDice);
					_singlePlayerController.setBluetoothPlayers(devices);
					if (_model.selectedPawn.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;
					}
					if (_model.selectedDice.Length > 0  &&  _singlePlayerController.self != null  &&  _singlePlayerController.self.extras != null)
					{
						_singlePlayerController.self.extras.dice = _model.selectedDice;
					}
					
					_model.bluetoothManager.sendToParticipants("bt_game_starting", new BluetoothGameStarting(_model.gameType));
				}
			}
			else
			{
				// A client cannot save, because the game state is held by the host's controller.
				saveButton.interactable = false;
				_model.bluetoothManager.sendToServer("bt_game_ready", new BluetoothGameReady());
			}
		}
		else
		{// multiplayer mode
			// A watcher registers its handler on the separate watch connection, asks to join as a
			// watcher, and returns early without taking a seat or reading the pawn and dice
			// choices.
			if (Scenes.getParam("isWatch") == "true")
			{
				_model.watchConnection.RegisterPacketHandler(FireSocket.Packets.Commands.GAME, onGameCommand);
					
				Ready readyMsg = new Ready(_model.roomID, new Extras());
				
				readyMsg.roomID = _model.roomID;
				_model.watchConnection.Send("add_watcher", readyMsg, 0);
				
				gameInited = true;
				return;
			}
			
			_model.roomID = Utils.parseInt( Scenes.getParam( "roomID" ) );
			
			
			
			Ready ready = new Ready(_model.roomID, new Extras());
			
			// Pawn and dice choices come from PlayerPrefs here rather than from the model; empty
			// strings leave the Extras defaults.
			if (PlayerPrefs.GetString("selectedPawn", string.Empty).Length > 0)
			{
				ready.extras.pawn = PlayerPrefs.GetString("selectedPawn", string.Empty);
			}
			if (PlayerPrefs.GetString("selectedDice", string.Empty).Length > 0)
			{
				ready.extras.dice = PlayerPrefs.GetString("selectedDice", string.Empty);
			}
			
			if (Scenes.getParam("isRestore") == "true")
			{
				ready.roomID = _model.roomID;
			}
			
			Utils.trace("[READY] roomID: " + _model.roomID);
			
			// Without a connection only a log line is written, yet gameInited is still set below
			// and no ready message is sent.
			if (_model.connection != null)
			{
				_model.connection.RegisterPacketHandler(FireSocket.Packets.Commands.GAME, onGameCommand);
				_model.connection.Send("ready", ready, 0);
			}
			else
			{
				Utils.trace("[READY] NO CONNECTION");
			}
		}
		
		gameInited = true;
	}
	
	private void stopIntroMusic()
	{
		GameObject mus = GameObject.Find("IntroMusic");
		Destroy(mus);
	}
	
	private IEnumerator RestoreTheGame(GameState state)
	{
		// The one-second wait lets the scene's first frames run before the controller restores the
		// state.
		yield return new WaitForSeconds(1.0f);
		
		_singlePlayerController.restoreGame(state);
	}
	
	
	public IEnumerator GetServerLogAndReport(string problem)
	{
		// Only an online game with a connection asks the server for its log. The four-second wait
		// gives time for the reply to arrive, and the problem is reported either way.
		if (_model.connection != null  &&  _model.mode == ModelLocator.MULTIPLAYER)
		{
			_model.connection.SendGame("get_log", _model.roomID);
		}
		yield return new WaitForSeconds (4.0f);
		
		
		_model.reportProblem(problem);
	}
	
	private IEnumerator LoadExitSceneDelayed()
	{
		yield return new WaitForSeconds (2.0f);
		loadExitScene();
	}
	
	/// <summary>
	/// The way out of a game: a watching TV closes its watch connection and goes back to CastScene, an
	/// online player goes back to the lobby, the others to the start screen.
	/// </summary>
	private void loadExitScene()
	{
		if (Scenes.getParam("isWatch") == "true")
		{
			if (_model.watchConnection != null)
			{
				// The watch connection is closed and the field cleared before leaving, so nothing
				// later reuses it.
				_model.watchConnection.Disconnect(false, true);
				_model.watchConnection = null;
			}
			Scenes.Load("CastScene");
		}
		else if (_model.mode == ModelLocator.MULTIPLAYER)
		{
			Scenes.Load("LoggedLobbyScene", "showAds", "true");
		}
		else
		{
			Scenes.Load("InitScene", "showAds", "true");
		}
	}
	
	private IEnumerator StartTheGame()
	{
		// Same one-second delay as restoring, here before a new local game starts.
		yield return new WaitForSeconds(1.0f);
		
		_singlePlayerController.startGame();
	}
	
	
	/// <summary>
	/// Rejoining seats the player again through the model and hides the sit-out panel if it exists.
	/// </summary>
	private void onSeatOutRejoin()
	{
		_model.seatIn();
		
		if (seatOutPanel != null)
		{
			seatOutPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Menus are hidden first. If another panel is already open the click does nothing. The build
	/// panel opens only on this player's turn (currentPlayerID non-zero and equal to the player's
	/// id) with canBuild set; the popup appears whenever any part of that check fails.
	/// </summary>
	private void onBuildClick(Button target)
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		if (hasActivePanels())
		{
			return;
		}
		
		cancelFastPlay();
		if ((_model.player != null) && (this.currentPlayerID != 0) && _model.player.playerID == this.currentPlayerID && this.canBuild)
		{
			// In tutorial mode a disabled build button ignores the click instead of showing the
			// popup.
			if (!target.interactable  &&  tutorialMode)
			{
				return;
			}
			
			showBuildOrSellPanel( true, buildOnLands );
			
			if (tutorialMode)
			{
				tutorial.onBuild(buildSellPanel);
			}
		}
		else
		{
			PopupManager.instance.ShowPopup(Texts.inst.get("You must own all properties of same color in order to build houses or hotels"));
		}
	}
	
	/// <summary>
	/// Unlike building, selling opens its panel without a turn or open-panel check.
	/// </summary>
	private void onSellClick()
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		cancelFastPlay();
		showBuildOrSellPanel( false, sellOnLands );
		
		if (tutorialMode  &&  tutorial != null)
		{
			tutorial.onSellMortRedeemClick();
		}
	}
	
	private void onMortgageClick()
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		cancelFastPlay();
		showMortageOrUnmortagePanel( true, mortageAvailableLands);
		
		if (tutorialMode  &&  tutorial != null)
		{
			tutorial.onSellMortRedeemClick();
		}
	}
	
	private void onRedeemClick()
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		cancelFastPlay();
		showMortageOrUnmortagePanel( false, unmortageAvailableLands);
		
		if (tutorialMode  &&  tutorial != null)
		{
			tutorial.onSellMortRedeemClick();
		}
	}
	
	private void onTravelClick()
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		cancelFastPlay();
		showTravelPanel( travelAvailableLands );
	}
	
	private void onPlayerPanelClick(Image target)
	{
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);
		
		// Player panels are found by their GameObject name, which is the player's view id. The
		// inventory opens only when that player owns at least one property.
		string viewID = target.transform.name;
		PlayerVO player = getPlayerByViewID(viewID);
		if (player != null)
		{
			CardVO[] playerProperties = getPlayerProperties(player.playerID);
			if (playerProperties.Length > 0)
			{
				inventoryPanel.SetActive(true);
				InventoryMono inventory = inventoryPanel.GetComponent<InventoryMono>();
				inventory.invalidate(playerProperties, player);
			}
		}
	}
	
	/// <summary>
	/// Does nothing if the panel is already open. Otherwise it grays every box, clears all action
	/// flags, raises only the mortgage or unmortgage flag and lights up just the listed lands, so a
	/// land click is handled in that one mode.
	/// </summary>
	public void showMortageOrUnmortagePanel(bool isMortgage, String[] properties)
	{
		if (mortgageRedeemPanel.activeSelf)
		{
			return;
		}
		
		mortgageRedeemPanel.SetActive(true);
		
		mortgageRedeemPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = isMortgage ? Texts.inst.get("MORTGAGING") : Texts.inst.get("UNMORTGAGING");
		mortgageRedeemPanel.transform.Find("Panel/Text").GetComponent<Text>().text = isMortgage ? Texts.inst.get("TO MORTAGE CLICK ON A FLASHING LAND") : Texts.inst.get("TO UNMORTAGE CLICK ON A RED LAND");
		
		// The inner text panel is hidden while the for-sale or auction panel is visible, while the
		// mortgage or unmortgage mode itself still turns on.
		mortgageRedeemPanel.transform.Find("Panel").gameObject.SetActive(!forSalePanel.activeSelf && !auctionPanel.activeSelf);
		
		disableLands();
		if (isMortgage)
		{
			disableAllAction();
			mortageEnabled = true;
		}
		else
		{
			disableAllAction();
			unmortageEnabled = true;
		}
		enableSomeLands( properties );
	}
	
	public void showTravelPanel(String[] properties)
	{
		if (travelPanel.activeSelf)
		{
			return;
		}
		
		travelPanel.SetActive(true);
		// The travel button is hidden while its panel is open; the panel lights only the listed
		// stations.
		travelButton.SetActive(false);
		
		travelPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = Texts.inst.get("TRAVEL");
		travelPanel.transform.Find("Panel/Text").GetComponent<Text>().text = Texts.inst.get("SELECT ONE OF YOUR STATIONS TO TRAVEL TO");
		
		disableLands();
		disableAllAction();
		travelEnabled = true;
		enableSomeLands( properties );
	}
	
	/// <summary>
	/// Same pattern as the mortgage panel: no-op when already open, then gray everything and enable
	/// only the lands allowed for building or selling.
	/// </summary>
	public void showBuildOrSellPanel(bool isBuild, String[] lands)
	{
		if (buildSellPanel.activeSelf)
		{
			return;
		}
		
		
		
		buildSellPanel.SetActive(true);
		
		// has to be done before disableAll
		buildSellPanel.transform.Find("Panel/TitleText").GetComponent<Text>().text = isBuild ? Texts.inst.get("BUILDING") : Texts.inst.get("SELLING");
		buildSellPanel.transform.Find("Panel/Text").GetComponent<Text>().text = isBuild ? Texts.inst.get("TO BUY A HOUSE OR HOTEL - CLICK ON FLASHING LAND"): Texts.inst.get("TO SELL A HOUSE OR HOTEL - CLICK ON FLASHING LAND");
		
		disableLands();
		
		buildSellPanel.transform.Find("Panel").gameObject.SetActive(!forSalePanel.activeSelf && !auctionPanel.activeSelf);
		if (isBuild)
		{
			disableAllAction();
			buildEnabled = true;
		}
		else
		{
			disableAllAction();
			sellEnabled = true;
		}
		enableSomeLands( lands );
	}
	
	/// <summary>
	/// The board center turns white on the HelloweenBoard map and dark gray on others. Only boxes
	/// not yet disabled are grayed and flagged, so repeated calls change nothing more.
	/// </summary>
	private void disableLands()
	{
		Color32 grayColor     = new Color32 (80, 80, 80, 255);
		Color32 lightGrayColor= new Color32 (255, 255, 255, 255);
		
		boardCenter.GetComponent<Renderer>().material.color = (_model.gameType == "HelloweenBoard") ? lightGrayColor : grayColor;
		
		foreach (GameObject box in boxes)
		{
			if ( !box.GetComponent<BoxMono>().disabled )
			{
				box.GetComponent<BoxMono>().disabled = true;
				box.GetComponent<Renderer>().material.color = grayColor;
			}
		}
	}
	
	/// <summary>
	/// Restores the board center and every disabled box to the same mid gray and clears their
	/// disabled flags; boxes that were never disabled keep their current color.
	/// </summary>
	public void enableLands()
	{
		Debug.Log ("enable lands");
		Color32 lightGrayColor= new Color32 (166, 166, 166, 255);
		boardCenter.GetComponent<Renderer>().material.color = lightGrayColor;
		
		foreach (GameObject box in boxes)
		{
			if ( box.GetComponent<BoxMono>().disabled )
			{
				box.GetComponent<BoxMono>().disabled = false;
				box.GetComponent<Renderer>().material.color = lightGrayColor;
			}
		}
	}
	
	/// <summary>
	/// Land names match box indexes, e.g. {"land1", "land3"} re-enables boxes[1] and boxes[3].
	/// Boxes not listed stay as they are, and the board center is left alone. A null array throws
	/// ArgumentNullException.
	/// </summary>
	private void enableSomeLands(String[] lands)
	{
		Color32 lightGrayColor= new Color32 (166, 166, 166, 255);
		for (int i=0; i<boxes.Length; i++)
		{
			GameObject box = boxes[i];
			if (Array.IndexOf(lands, "land" + i.ToString()) != -1)
			{
				box.GetComponent<Renderer>().material.color = lightGrayColor;
				box.GetComponent<BoxMono>().disabled = false;
			}
		}
	}
	
	/// <summary>
	/// Clears every land-click mode, including hit and olympics selection, so the caller can then
	/// switch on exactly one.
	/// </summary>
	private void disableAllAction()
	{
		buildEnabled = false;
		sellEnabled = false;
		mortageEnabled = false;
		unmortageEnabled = false;
		travelEnabled = false;
		hitEnabled = false;
		
		olympicsSelectionEnabled = false;
	}
	
	
	/// <summary>
	/// The same close path is used however the panel was opened. It is a no-op when the panel is
	/// already hidden, and it checks house and hotel achievements only after actually closing.
	/// </summary>
	private void onBuildSellCloseClick(Image target = null)
	{
		if (buildSellPanel.activeSelf)
		{
			buildSellPanel.SetActive(false);
			
			// The help pointer under the panel is hidden as well, so it is not showing when the
			// panel opens again.
			Utils.FindInactiveGameObject(buildSellPanel.transform.Find("Panel").gameObject, "ClosePointerHelp").gameObject.SetActive(false);
			
			enableLands();
			disableAllAction();
			AchievementsManager.getInstance().checkHousesHotels(propertyCards);
			
			if (tutorialMode  &&  tutorial != null)
			{
				tutorial.onBuildFinished();
			}
		}
	}
	
	
	/// <summary>
	/// Closing restores every land and clears all modes, whether mortgaging or unmortgaging was
	/// active.
	/// </summary>
	private void onMortRedeemCloseClick(Image target = null)
	{
		if (mortgageRedeemPanel.activeSelf)
		{
			mortgageRedeemPanel.SetActive(false);
			enableLands();
			disableAllAction();
		}
	}
	
	private void onTravelCloseClick(Image target = null)
	{
		if (travelPanel.activeSelf)
		{
			travelPanel.SetActive(false);
			enableLands();
			disableAllAction();
		}
	}
	
	private void onLandPanelClose(Image target = null)
	{
		landInfoPanel.SetActive(false);
	}
	
	
	public void animateMoney(PlayerVO player, int differenceMoney)
	{
		// Zero counts as a gain, so 0 shows "+ $0". Example: -250 picks MoneyMinus and shows "-
		// $250".
		var particlePrefab = (differenceMoney >= 0) ? "MoneyPlus": "MoneyMinus";
		GameObject particle = (GameObject) Instantiate(Resources.Load("Prefabs/" + particlePrefab));
		
		int moneyDgt = Math.Abs(differenceMoney);
		Text textObject = particle.GetComponentInChildren<Text>();
		textObject.text = (differenceMoney >= 0) ? "+ $" + moneyDgt : "- $" + moneyDgt;
		
		particle.transform.position = new Vector3(0, 0, 0);
		if (!playerViews.ContainsKey(player.viewID))
		{
			Utils.trace("[ERROR] unable to find player " + player.viewID + " id:" + player.playerID + "num views:" + playerViews.Count);			
			return;
		}
		
		var playerView = playerViews[player.viewID];
		// Parenting without keeping world position, then zeroing both offsets, stretches the
		// particle to fill the player's panel before it fades in.
		particle.transform.SetParent(playerView.transform, false);
		particle.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f); //lower left corner
		particle.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f); //upper right corner
		particle.GetComponent<FadeMono>().FadeIn();
	}
	
	public void setPlayerMoney(PlayerVO player, int money)
	{
		if (!playerViews.ContainsKey(player.viewID))
		{
			Utils.trace("[ERROR] Plr view not found: " + player.viewID);
			return;
		}
		var view = playerViews[player.viewID];
		
		Text textField = view.transform.Find("MoneyText").GetComponent<Text>();
		// Amounts of 100 or more are white and anything lower is red, e.g. 99 shows red.
		textField.color = (money >= 100) ? new Color32(255, 255, 255, 255) : new Color32(255, 0, 0, 255);
		textField.text = money + "";
	}
	
	public void playParticle( PlayerVO player )
	{
		if ( !playerPawns.ContainsKey( player.colorID ) )
		{
			Utils.trace("[ERROR] PLAYER PAWN NOT FOUND color::" + player.colorID);		
		}
		
		// The pawn is looked up by pawnID when the player has one, otherwise by colorID.
		GameObject pawn = ( player.pawnID != string.Empty  &&  player.pawnID != null )? playerPawns[player.pawnID] : playerPawns[player.colorID];
		
		cashParticle.transform.position = pawn.transform.position;
		// Stopping before Play restarts the effect even if it is still running from an earlier
		// call.
		cashParticle.GetComponent<ParticleSystem>().Stop();
		cashParticle.GetComponent<ParticleSystem>().Play();
		SoundUtils.instance.playSound(SoundUtils.COIN_DROP, 0f, -1);
	}
	
	public void playTornado(int landID)
	{
		// cells must be long enough for landID; an index past its end throws rather than being
		// skipped.
		if ( cells != null && cells[landID] != null)
		{
			tornadoParticle.transform.position = cells[landID].transform.position;
			tornadoParticle.GetComponent<ParticleSystem>().Stop();
			tornadoParticle.GetComponent<ParticleSystem>().Play();
		}
	}
	
	public void setOlympics(int landID)
	{
		if (cells != null  &&  cells[landID] != null)
		{
			Vector3 olympicsPos = cells[landID].transform.position;
			if (landID >= 20 && landID <= 30)	// jail track
			{
				// On lands 20 to 30 the marker is placed 1.6 units lower on y than the cell's
				// position.
				olympicsPos.y = olympicsPos.y - 1.6f;
			}
			olympics.transform.position = olympicsPos;
			olympics.SetActive(true);
			SoundUtils.instance.playSound(SoundUtils.OLYMPICS, 0f, -1);
			// iTween RotateBy counts in full turns, so the marker spins three times around z.
			iTween.RotateBy(olympics, iTween.Hash("z", 3));
		}
	}
	
	public void clearOlympics()
	{
		olympics.SetActive(false);
	}
	
	/// <summary>
	/// The sign has three transitions: a shown sign with money updates its text, a shown sign at 0
	/// clears and hides, and a hidden sign with money shows and sets its text. Example: hidden with
	/// 500 shows "$500"; a hidden sign at 0 stays hidden.
	/// </summary>
	public void setParkingMoney(int parkingMoney)
	{
		RotateTabelaMono rotator = tabela.GetComponent<RotateTabelaMono>();
		if (tabelaShown && parkingMoney > 0) 
		{
			tabela.GetComponentInChildren<TextMesh>().text = "$" + parkingMoney;
		} 
		else if (tabelaShown && parkingMoney == 0) 
		{
			tabelaShown = false;
			tabela.GetComponentInChildren<TextMesh>().text = string.Empty;
			rotator.hide();
		} 
		else if (!tabelaShown && parkingMoney > 0) 
		{
			tabelaShown = true;
			rotator.show();
			tabela.GetComponentInChildren<TextMesh>().text = "$" + parkingMoney;
		}
	}
	
	
	public void bankruptPlayer(PlayerVO player)
	{
		player.bancrpted = true;
		
		// Six-player games use a separate bankrupt panel sprite with the "_6players" suffix.
		String spriteSuffix = (_model.view.players.Count != 6) ? string.Empty : "_6players";
		var playerPanelBankrupt = Resources.Load<Sprite>("Images/player/panel_bankrupt" + spriteSuffix);
		
		playerViews[player.viewID].GetComponent<Image>().sprite = playerPanelBankrupt;
		
		GameObject playerMoneyText = playerViews[player.viewID].transform.Find("MoneyText").gameObject;
		
		
		// The pawn key is pawnID when non-empty, else colorID; a missing pawn is logged and then
		// skipped.
		string pawnIDNonNull = ( player.pawnID != string.Empty )? player.pawnID : player.colorID;
		if ( !playerPawns.ContainsKey( pawnIDNonNull ) )
		{
			Utils.trace("[ERROR] PLAYER PAWN NOT FOUND #2 key::" + pawnIDNonNull);
		}
		
		GameObject pawn = playerPawns.ContainsKey( pawnIDNonNull ) ? playerPawns[pawnIDNonNull] : null;
		
		// The bankrupt effect is added to other players' pawns only, not to the local player's own
		// pawn.
		if (pawn != null  &&  _model.player != player)
		{
			BankruptMono bankrupt = pawn.AddComponent<BankruptMono>();
			bankrupt.Bankrupt();
		}
	}
}
