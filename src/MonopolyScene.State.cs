using UnityEngine;
using System.Collections.Generic;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.Server;
using Elnovex;
using FireSocket.Packets;

public partial class MonopolyScene : OblalinMonoBehaviour
{
	private CommandHandler _commandHandler = CommandHandler.getInstance();
	private ModelLocator _model = ModelLocator.getInstance();
	
	/// <summary>
	/// The local rules server of solo, pass-and-play and Bluetooth host games; null online and on a
	/// Bluetooth joiner.
	/// </summary>
	public SinglePlayerController _singlePlayerController;
	
	/// <summary>
	/// Game packets waiting for the main thread: filled by onGameCommand from timer threads and the
	/// socket, one handled a frame by OblalinUpdate.
	/// </summary>
	public static ThreadSafeList<GamePacket> _commandsQueue = new ThreadSafeList<GamePacket>();
	
	// pass-and-play: the human the device goes to, 0 when no pass panel is waiting
	private int passToPlayerID = 0;
	
	public bool gameInited;
	public bool playersInfoReceived;
	public bool gameStarted;
	public bool gameOver;
	public bool activated = true;
	public bool isFastGame;
	public bool isSpeedDice;
	public bool is3DView = true;
	public int timeToThink;
	public int currentTimerTime;
	
	public bool tutorialMode;
	public Tutorial tutorial;
	// The tutorial may keep an action button off until it has shown it; in other games all stay on.
	public bool tutorialEnabledBuild = true;
	public bool tutorialEnabledTrade = true;
	public bool tutorialEnabledSell = true;
	public bool tutorialEnabledMortgage = true;
	public bool tutorialEnabledRedeem = true;
	
	public List<PlayerVO> players = new List<PlayerVO>();
	public Dictionary<string, GameObject> playerViews = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> playerPawns = new Dictionary<string, GameObject>();
	public Dictionary<string, Vector3> pawnOffsets = new Dictionary<string, Vector3>();
	public Dictionary<string, Material> diceMaterials = new Dictionary<string, Material>();
	public int[] places = new int[0];
	public List<CardVO> propertyCards = new List<CardVO>();
	
	public int currentPlayerID;
	public int lastDice1Value;
	public int lastDice2Value;
	public int lastDice3Value;
	public bool canFinish;
	public bool finishSuccess;
	public bool jailDown;
	public bool tabelaShown;
	
	// play options of the local player's turn, from play_options
	public bool canBuild;
	public bool canSell;
	public bool canMortage;
	public bool canUnmortage;
	public bool canTravel;
	public string[] buildOnLands = new string[0];
	public string[] sellOnLands = new string[0];
	public string[] mortageAvailableLands = new string[0];
	public string[] unmortageAvailableLands = new string[0];
	public string[] travelAvailableLands = new string[0];
	public string[] hitOnLands = new string[0];
	public string[] olympicsOnLands = new string[0];
	
	// what the next land click does (one at most, see disableAllAction)
	public bool buildEnabled;
	public bool sellEnabled;
	public bool mortageEnabled;
	public bool unmortageEnabled;
	public bool travelEnabled;
	public bool hitEnabled;
	public bool olympicsSelectionEnabled;
	
	// auction
	public int currentBidderID;
	public string currentBidderUsername = string.Empty;
	public int highestBid;
	public int highestBidderID;
	public List<BidItem> bidHistory = new List<BidItem>();
	
	public bool chatEnabled = true;
	public List<string> chatMessages = new List<string>();
	
	/// <summary>
	/// Sends a request of the local player to the game's server: the local one in solo, pass-and-play
	/// and on the Bluetooth host, the host's device on a Bluetooth joiner, the game server online.
	/// </summary>
	public void sendGame(string name, OutPacketMessage message)
	{
		if (_model.mode == ModelLocator.SINGLE_PLAYER  ||  _model.mode == ModelLocator.PASS_TO_PLAYER
		    ||  (_model.mode == ModelLocator.BLUETOOTH  &&  Scenes.getParam("iHost") == "true"))
		{
			_singlePlayerController.handleCommand(_model.player.playerID, name, message);
		}
		else if (_model.mode == ModelLocator.BLUETOOTH)
		{
			_model.bluetoothManager.sendToServer(name, message);
		}
		else if (_model.connection != null)
		{
			_model.connection.SendGame(name, message, _model.roomID);
		}
		else
		{
			Utils.trace("[WARNING] sendGame " + name + " - NO CONNECTION");
		}
	}
	
	/// <summary>
	/// Only queues: the local server's timers and the socket call it from other threads.
	/// </summary>
	public void onGameCommand(Packet packet)
	{
		GamePacket gamePacket = (GamePacket) packet;
		lastAddedPacket = gamePacket.gamename;
		_commandsQueue.Add(gamePacket);
	}
	
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();
		
		// The Bluetooth link hands its traffic over on the main thread when polled.
		if (_model.mode == ModelLocator.BLUETOOTH)
		{
			_model.bluetoothManager.update();
		}
		
		// The pass panel waits for the players; players_info may still be queued at the first handover.
		if (passToPlayerID != 0  &&  playersInfoReceived)
		{
			_model.player = getPlayerByID(passToPlayerID);
			passToPlayerID = 0;
			showPassToPlayerPanel(_model.player);
		}
		
		// One packet a frame, so each command's animations start before the next arrives.
		if (_commandsQueue.Count > 0)
		{
			GamePacket packet = _commandsQueue[0];
			_commandsQueue.RemoveAt(0);
			_commandHandler.handleCommand(packet.gamename, packet.message, packet.toRoomID);
			
			// A finished game is not offered for resuming.
			if (packet.gamename == "game_over"  &&  _singlePlayerController != null)
			{
				PlayerPrefs.SetString(savedGameKey(), string.Empty);
			}
		}
		
		if (pendingOverride)
		{
			pendingOverride = false;
			PopupManager.instance.ShowPopup(Texts.inst.get("You were logged in from another computer. Disconnecting"),
			                                delegate(int buttonIndex)
			                                {
			                                	Scenes.Load("OnlineScene", "dontLogin", "true");
			                                });
		}
		
		if (seatOutPending)
		{
			seatOutPending = false;
			if (seatOutPanel != null)
			{
				seatOutPanel.SetActive(true);
			}
		}
		
		if (pendingAdminMessage != string.Empty)
		{
			PopupManager.instance.ShowPopup(pendingAdminMessage);
			pendingAdminMessage = string.Empty;
		}
		
		if (pendingWatchResult != 0)
		{
			string reason = (pendingWatchResult == BaseErrorCodes.WATCH_FAIL_NO_ROOM) ? "There is no game with this code"
				: (pendingWatchResult == BaseErrorCodes.WATCH_FAIL_ROOM_NOT_PLAYING) ? "This game is not being played" : "Unable to watch this game";
			pendingWatchResult = 0;
			PopupManager.instance.ShowPopup(Texts.inst.get(reason), 
			                                delegate(int buttonIndex)
			                                {
			                                	if (_model.watchConnection != null)
			                                	{
			                                		_model.watchConnection.Disconnect(false, true);
			                                		_model.watchConnection = null;
			                                	}
			                                	Scenes.Load("CastScene");
			                                });
		}
		
		if (achievementsToShow.Count > 0)
		{
			Achievement achievement = achievementsToShow[0];
			achievementsToShow.RemoveAt(0);
			showAchievement(achievement);
		}
	}
	
	/// <summary>
	/// Pass-and-play handover (SinglePlayerServer.passClientHandler): the player becomes the local
	/// one at once, and the pass panel is shown on the next frame, since robots' timers call this
	/// from other threads.
	/// </summary>
	public void passTo(int playerID)
	{
		if (playersInfoReceived)
		{
			_model.player = getPlayerByID(playerID);
		}
		passToPlayerID = playerID;
	}
	
	/// <summary>
	/// Stops the local server's timers; a solo or pass-and-play game is saved to be resumed. Leaving a
	/// Bluetooth game closes the link, so the other devices get onDisconnect.
	/// </summary>
	public void leaveGame()
	{
		if (_model.mode == ModelLocator.BLUETOOTH)
		{
			_model.bluetoothManager.destroy();
		}
		if (_singlePlayerController == null)
		{
			return;
		}
		_singlePlayerController.leave();
		
		if (_model.mode == ModelLocator.SINGLE_PLAYER  ||  _model.mode == ModelLocator.PASS_TO_PLAYER)
		{
			saveGame();
		}
	}
	
	/// <summary>
	/// Writes the local server's game where its mode's set-up scene resumes it from; a finished game
	/// clears it.
	/// </summary>
	public void saveGame()
	{
		PlayerPrefs.SetString(savedGameKey(), gameOver ? string.Empty : _singlePlayerController.save());
	}
	
	private string savedGameKey()
	{
		if (_model.mode == ModelLocator.SINGLE_PLAYER)
		{
			return "savedGame1";
		}
		if (_model.mode == ModelLocator.PASS_TO_PLAYER)
		{
			return "savedPassGame1";
		}
		return "savedBTGame1";
	}
	
	/// <summary>
	/// The options menu's Save button (saveButton; off on Bluetooth joiners, who hold no game).
	/// </summary>
	private void onSaveClick()
	{
		optionsMenu.SetActive(false);
		// online games are kept by the game server
		if (_singlePlayerController == null)
		{
			return;
		}
		saveGame();
		PopupManager.instance.ShowPopup(Texts.inst.get("The game was saved"));
	}
	
	// The music is only started while the app has the focus.
	void OnApplicationFocus(bool hasFocus)
	{
		activated = hasFocus;
	}
}
