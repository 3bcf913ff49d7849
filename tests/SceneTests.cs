/*
 * Drives the MonopolyScene view against the in-process SinglePlayerController without loading the
 * game scene, plus small tests of scene scripts and UI components built from bare GameObjects. The
 * constructor wires a fresh view into CommandHandler and the model and empties the static
 * _commandsQueue, where the server's answers land. waitFor polls that queue from a given index, so
 * each test records the queue length before a request and looks only at later entries. join builds
 * the controller as the scene's start branches do, receivePlayersInfo copies the first queued
 * players into view and model, and playFirstTurn plays the known first roll; Dispose makes the
 * controller leave.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.Server;
using Elnovex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game view with its local server joined as MonopolyScene.Start joins them. The view is a
// MonopolyScene component on an inactive object, so its Start (which needs the scene) never runs;
// the tutorial game's fixed dice (RollGenerator) make the first turn known: player 9 rolls 5 and 3.
[Collection("Engine")]
public class SceneTests : IDisposable
{
	// read each time: getInstance is lazy without a lock, and a parallel test may make it first
	private ModelLocator model { get { return ModelLocator.getInstance(); } }
	/// <summary>
	/// Parent for objects several tests create, so destroying it in Dispose removes them as well.
	/// </summary>
	private readonly GameObject holder;
	private readonly MonopolyScene view;

	public SceneTests()
	{
		// Cleared so saved games or counts from earlier tests do not change the setup.
		PlayerPrefs.DeleteAll();
		holder = new GameObject("MonopolyScene");
		holder.SetActive(false);
		view = holder.AddComponent<MonopolyScene>();
		MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();

		CommandHandler.getInstance().view = view;
		model.view = view;
		EasyTimer.CurrentViewIndex++;
		// Restarts the fixed dice, so every test's first roll is the same 5 and 3.
		RollGenerator.resetTutorial();
	}

	public void Dispose()
	{
		// Only tests that called join, or set a restored controller, have a controller to leave.
		if (view._singlePlayerController != null)
		{
			view._singlePlayerController.leave();
		}
		EasyTimer.CurrentViewIndex++;
		UnityEngine.Object.Destroy(holder);
	}

	// Start's solo (isRobots) or pass-and-play branch.
	private SinglePlayerController join(bool isRobots, int numPlayers, int numRobots)
	{
		model.mode = isRobots ? ModelLocator.SINGLE_PLAYER : ModelLocator.PASS_TO_PLAYER;
		view.tutorialMode = true;
		// The first argument is true for pass-and-play; the game starts with 1500 money, and
		// tutorialMode is copied from the view on the next line.
		SinglePlayerController server = new SinglePlayerController(!isRobots, false, CommandHandler.getInstance(), numPlayers, numRobots, 1500, false, false, false, false, false);
		server.tutorialMode = view.tutorialMode;
		if (!isRobots)
		{
			server.passClientHandler = view.passTo;
		}
		// The local player is set to the server's player ID, which is how receivePlayersInfo picks
		// model.player.
		model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
		view._singlePlayerController = server;
		return server;
	}

	// What CommandHandler's players_info leaves in the view and the model (it also fills panels).
	private void receivePlayersInfo()
	{
		// Reads queue entry 0, which the tests check is players_info once startGame has run.
		PlayersInfoCmd info = (PlayersInfoCmd)MonopolyScene._commandsQueue[0].message;
		foreach (PlayerInfo p in info.playersInfo)
		{
			PlayerVO pvo = new PlayerVO { playerID = p.id, username = p.nickname };
			// model.player changes only for the entry matching the local ID; the other players
			// only go into view.players.
			model.player = p.id == model.selfPlayerInfo.id ? pvo : model.player;
			view.players.Add(pvo);
		}
		view.playersInfoReceived = true;
	}

	// Index of the first queued command with this name at or after from; delayed ones come from timers.
	private int waitFor(string name, int from)
	{
		// Polls every 20 ms for up to 20 seconds and returns the first match at or after from; for
		// example, with from 5 a match at 3 is ignored and one at 7 is returned.
		DateTime end = DateTime.Now.AddSeconds(20);
		while (DateTime.Now < end)
		{
			for (int i = from; i < MonopolyScene._commandsQueue.Count; i++)
			{
				if (MonopolyScene._commandsQueue[i].gamename == name)
				{
					return i;
				}
			}
			Thread.Sleep(20);
		}
		throw new Exception(name + " never arrived");
	}

	// The local player's first turn: roll (5+3 to land 8), buy the land, offered the end of the turn.
	private void playFirstTurn()
	{
		int from = MonopolyScene._commandsQueue.Count;
		view.sendGame("roll_dices_request", new RollDicesRequestCmd());
		// from moves to the purchase offer's index, so the end-of-turn offer is looked for only
		// after it.
		from = waitFor("buy_auction_please", from);
		view.sendGame("buy_land", new BuyLandRequestCmd());
		waitFor("finish_round_please", from);
	}

	[Fact]
	public void RequestReachesTheServerAndItsAnswersQueueInOrder()
	{
		// Two robot levels match the two robots passed to join; the restore test later reads this
		// static array's Length as the robot count.
		SinglePlayerServer.robotLevels = new int[] { 0, 0 };
		SinglePlayerController server = join(true, 3, 2);
		server.startGame();
		receivePlayersInfo();

		Assert.Equal("players_info", MonopolyScene._commandsQueue[0].gamename);
		Assert.Equal("start", MonopolyScene._commandsQueue[1].gamename);
		// The search starts at 2, past players_info and start.
		int turn = waitFor("current_player_turn", 2);
		Assert.Equal(SinglePlayerServer.PLAYER_ID, ((CurrentPlayerCmd)MonopolyScene._commandsQueue[turn].message).currentPlayerID);

		int from = MonopolyScene._commandsQueue.Count;
		view.sendGame("roll_dices_request", new RollDicesRequestCmd());

		int response = waitFor("roll_dices_response", from);
		int rolled = waitFor("player_rolled", from);
		int offer = waitFor("buy_auction_please", from);
		Assert.Equal(0, MonopolyScene._commandsQueue[response].message.errorCode);
		PlayerRolledCmd roll = (PlayerRolledCmd)MonopolyScene._commandsQueue[rolled].message;
		// The fixed first roll: the local player throws 5 and 3, and the offer that follows is for
		// land 8.
		Assert.Equal(new[] { SinglePlayerServer.PLAYER_ID, 5, 3 }, new[] { roll.playerID, roll.dice1Value, roll.dice2Value });
		Assert.Equal(8, ((BuyAuctionCmd)MonopolyScene._commandsQueue[offer].message).landID);
		Assert.True(response < rolled && rolled < offer);
	}

	[Fact]
	public void PassAndPlayHandoverMakesTheNextHumanTheLocalPlayer()
	{
		SinglePlayerController server = join(false, 2, 0);
		server.startGame();
		receivePlayersInfo();
		Assert.Equal(SinglePlayerServer.PLAYER_ID, model.player.playerID);

		playFirstTurn();
		// Ending the turn hands over; the view's player with the next ID must now be the same
		// object as model.player.
		view.sendGame("complete_round", new CompleteRoundRequestCmd(true));

		Assert.Same(view.getPlayerByID(SinglePlayerServer.PLAYER_ID + 1), model.player);
		// the next request speaks for the new local player, whose turn it is
		int from = MonopolyScene._commandsQueue.Count;
		view.sendGame("roll_dices_request", new RollDicesRequestCmd());
		Assert.Equal(0, MonopolyScene._commandsQueue[waitFor("roll_dices_response", from)].message.errorCode);
	}

	[Fact]
	public void LeftSoloGameResumesFromSoloScenesParameters()
	{
		SinglePlayerServer.robotLevels = new int[] { 0, 0 };
		SinglePlayerController server = join(true, 3, 2);
		server.startGame();
		receivePlayersInfo();
		playFirstTurn();
		// Set after the turn and before leaving, so the save must carry the immunity through to
		// restore_player.
		server.getPlrData(SinglePlayerServer.PLAYER_ID).hasImmunity = true;

		view.leaveGame();
		string saved = PlayerPrefs.GetString("savedGame1", string.Empty);
		// Leaving the game is expected to store it under savedGame1; Length > 3 requires more than
		// an empty or token value.
		Assert.True(saved.Length > 3);

		// SoloScene.onResumeClick, then Start's restore branch
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("isSinglePlayer", "true");
		data.Add("restoreGame", PlayerPrefs.GetString("savedGame1", string.Empty));
		data.Add("isRobots", "true");
		Scenes.Load("MonopolyScene", data);
		// The pending switch is cleared and the queue replaced, so waitFor from 0 sees only the
		// restored game's commands.
		OblalinMonoBehaviour.pendingScene = string.Empty;
		MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();

		GameState state = (GameState)WrapSerializer.DeserializeObject(Scenes.getParam("restoreGame"), typeof(GameState));
		// Built as the restore branch builds it: robots from the isRobots parameter, player count
		// and money from the saved state, and robot count from robotLevels.Length (2 here).
		SinglePlayerController restored = new SinglePlayerController(Scenes.getParam("isRobots") != "true", false, CommandHandler.getInstance(), state.players.Length, SinglePlayerServer.robotLevels.Length, state.startMoney, false, false, false, false, false);
		view._singlePlayerController = restored;
		restored.restoreGame(state);

		// Saving the restored game must give back the exact string that was saved.
		Assert.Equal(saved, restored.save());
		StartCmd start = (StartCmd)MonopolyScene._commandsQueue[waitFor("start", 0)].message;
		// The first roll of 5 and 3 left the local pawn on 8, so the restored start must place it
		// there.
		Assert.Contains(start.pawns, p => p.playerID == SinglePlayerServer.PLAYER_ID && p.pawnIndex == 8);
		waitFor("finish_round_please", 0);
		Assert.True(((RestorePlayerCmd)MonopolyScene._commandsQueue[waitFor("restore_player", 0)].message).hasImmunity);
	}

	[Fact]
	public void PassAndPlayScreenShowsTheSavedNamesOfSeatsThreeAndFourWithoutRobots()
	{
		// PassToPlayScene's objects, its script on /Scripts; the menus' prefabs carry their scripts
		SceneManager.LoadScene("PassToPlayScene");
		// Set before the frame that runs PassToPlayScene's startup; only seats three and four get
		// saved names.
		PlayerPrefs.SetInt("ptpNumPlayers", 4);
		PlayerPrefs.SetString("ptpPlrName3", "Cid");
		PlayerPrefs.SetString("ptpPlrName4", "Dee");
		Resources.Load<GameObject>("Prefabs/PawnsMenu").AddComponent<PawnsMenuMono>();
		Resources.Load<GameObject>("Prefabs/BoardMenu").AddComponent<BoardsMenuMono>();
		GameObject canvas = new GameObject("Solo Canvas");
		foreach (string name in new[] { "PopupManager", "PawnsImagePanel", "BoardsImagePanel" }) new GameObject(name).transform.SetParent(canvas.transform);
		GameObject inputs = new GameObject("InputsHolder");
		inputs.transform.SetParent(canvas.transform);
		for (int i = 1; i <= 6; i++) new GameObject("Name" + i + "InputField").AddComponent<InputField>().transform.SetParent(inputs.transform);
		foreach (string name in new[] { "BackButton", "PawnButton", "BoardButton", "StartButton", "ResumeButton", "RemoveADSButton", "2Players", "3Players", "4Players", "5Players", "6Players" })
		{
			GameObject button = new GameObject(name);
			button.AddComponent<Button>();
			button.AddComponent<Image>();
			button.AddComponent<EventTrigger>();
			new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
		}
		foreach (string name in new[] { "MoneySlider", "RobotsNumSlider", "RentImprovedToggle", "PreboughtImprovedToggle", "SpeedDiceImprovedToggle" })
		{
			GameObject slider = new GameObject(name);
			slider.AddComponent<Slider>();
			new GameObject("Text").AddComponent<Text>().transform.SetParent(slider.transform);
			new GameObject("Text").AddComponent<Text>().transform.SetParent(slider.transform);
			new GameObject("Fill Area").transform.SetParent(slider.transform);
		}
		foreach (string name in new[] { "PlayersText", "SettingsText", "TitleText", "JailRentText", "PreboughtText", "SpeedDiceText" })
			new GameObject(name).AddComponent<Text>();
		new GameObject("Scripts").AddComponent<PassToPlayScene>();
		Engine.Frame();

		Assert.Equal("Cid", GameObject.Find("Name3InputField").GetComponent<InputField>().text);
		Assert.Equal("Dee", GameObject.Find("Name4InputField").GetComponent<InputField>().text);
		// Returns to InitScene so the next engine test does not start inside this one.
		SceneManager.LoadScene("InitScene");
	}

	[Fact]
	public void SceneSwitchHappensOnTheSceneScriptsNextFrame()
	{
		string exitLog = "ON CreateRoom SCENE EXIT !!!";
		bool exited = false;
		// The create-room script logs this exact line when it exits; the callback records it, and
		// finally removes the callback so later tests are unaffected.
		Application.LogCallback onLog = (condition, stackTrace, type) => { if (condition == exitLog) exited = true; };
		Application.logMessageReceived += onLog;
		try
		{
			// the create-room screen is the current scene; its script sits on /Scripts
			SceneManager.LoadScene("CreateRoomScene");
			Scenes.currentSceneName = "CreateRoomScene";
			new GameObject("Scripts").AddComponent<CreateRoomScene>();

			// Load only records the switch: until a frame runs, the current scene is unchanged and
			// no exit has been logged.
			Scenes.Load("MonopolyScene", "roomID", "7");
			Assert.Equal("CreateRoomScene", Scenes.currentSceneName);
			Assert.False(exited);

			Engine.Frame();

			Assert.True(exited);
			Assert.Equal("MonopolyScene", Scenes.currentSceneName);
			Assert.Equal("MonopolyScene", SceneManager.GetActiveScene().name);
			Assert.Equal("7", Scenes.getParam("roomID"));
			Assert.Equal(string.Empty, OblalinMonoBehaviour.pendingScene);
		}
		finally
		{
			Application.logMessageReceived -= onLog;
		}
	}

	// A finger that swiped along a list and stood still before lifting: the last frame moved nothing.
	private static PointerEventData slowSwipe(float x, float y)
	{
		// The finger ends 120 units from where it was pressed, but no delta is set, so the last
		// movement stays zero.
		return new PointerEventData(null) { pressPosition = new Vector2(0, 0), position = new Vector2(x, y) };
	}

	[Fact]
	public void SlowSwipeOnTheBoardListPicksNoBoard()
	{
		bool picked = false;
		BoardItemMono item = new GameObject("board2").AddComponent<BoardItemMono>();
		item.transform.SetParent(holder.transform);
		item.onBoardItemClick = id => picked = true;

		// Lifted after a 120-unit horizontal swipe that stood still at the end; the click callback
		// must not fire.
		item.OnPointerUp(slowSwipe(120, 0));
		Assert.False(picked);
	}

	[Fact]
	public void SlowDragOnATradeCardMarksNothing()
	{
		GameObject card = new GameObject("PropertyItem");
		GameObject mark = new GameObject("SelectedImage");
		mark.transform.SetParent(card.transform);
		mark.SetActive(false);
		PropertyMono property = card.AddComponent<PropertyMono>();
		// One frame runs the card component's startup before the pointer event is sent.
		Engine.Frame();
		// A static flag, set only for this test and cleared in finally so other tests see the
		// panel disabled.
		TradePanel.panelEnabled = true;
		try
		{
			property.OnPointerUp(slowSwipe(0, 120));
			Assert.False(mark.activeSelf);
		}
		finally
		{
			TradePanel.panelEnabled = false;
			UnityEngine.Object.Destroy(card);
		}
	}

	[Fact]
	public void ParkingSignKeepsItsTiltWhenItSwings()
	{
		view.tabela = new GameObject("Tabela");
		view.tabela.AddComponent<TextMesh>();
		// The rotation component is looked up by name in MonopolyScene's assembly and added by
		// Type.
		view.tabela.AddComponent(typeof(MonopolyScene).Assembly.GetType("RotateTabelaMono"));
		view.tabela.transform.localEulerAngles = new Vector3(10, 166, 0);

		view.setParkingMoney(100);
		// Unity delays Destroy to the end of the frame, so the transform can still be read below;
		// the tilt of 10 must survive while the sign turns from 166 to 24.
		UnityEngine.Object.Destroy(view.tabela);
		Assert.Equal(10, view.tabela.transform.localEulerAngles.x, 3);
		Assert.Equal(24, view.tabela.transform.localEulerAngles.y, 3);
	}

	[Fact]
	public void ContextPopupShownAgainKeepsOnlyTheNewButtons()
	{
		GameObject root = new GameObject("PopupManager");
		root.SetActive(false);
		PopupManager popups = root.AddComponent<PopupManager>();
		popups.contextPopupPanel = new GameObject("ContextPopup");
		popups.contextPopupPanel.transform.SetParent(root.transform);
		RectTransform anchor = new GameObject("Anchor").AddComponent<RectTransform>();
		anchor.SetParent(popups.contextPopupPanel.transform);
		popups.contextButtonParent = anchor;
		popups.contextButtonPrefab = new GameObject("ContextButton");
		popups.contextButtonPrefab.transform.SetParent(holder.transform);
		popups.contextButtonPrefab.AddComponent<Button>();
		new GameObject("ButtonSprite").AddComponent<Image>().transform.SetParent(popups.contextButtonPrefab.transform);
		root.SetActive(true);

		// Shown first with two buttons, then with one; after a frame only the second call's single
		// button may remain under the anchor.
		popups.ShowContextPopup(anchor, new Sprite[2], i => { });
		popups.ShowContextPopup(anchor, new Sprite[1], i => { });
		Engine.Frame();
		// Destroy is deferred, so the anchor's children can still be counted.
		UnityEngine.Object.Destroy(root);
		Assert.Equal(1, anchor.childCount);
	}

	[Fact]
	public void TimerGivenItsListenerAgainCallsItOncePerTick()
	{
		int ticks = 0;
		OblalinTimer timer = new OblalinTimer(20);
		timer.addListener(() => { }, true);
		// Interlocked keeps the count correct if the timer calls listeners from another thread;
		// over about 300 ms at a 20 ms interval only one increment is expected.
		timer.addListener(() => Interlocked.Increment(ref ticks), true);
		timer.Start();
		Thread.Sleep(300);
		timer.destroy();
		Assert.Equal(1, ticks);
	}

	[Fact]
	public void CenteredButtonReturnsToIts3DPlace()
	{
		GameObject button = new GameObject("RollButton");
		button.transform.SetParent(holder.transform);
		RectTransform rect = button.AddComponent<RectTransform>();
		Position2D pos = button.AddComponent<Position2D>();
		pos.position2D = new Vector2(300, -200);
		rect.anchoredPosition = new Vector2(0, -150);

		// The anchored position (0, -150) set before set2D must come back after set3D, not be
		// replaced by position2D's (300, -200).
		pos.set2D();
		pos.set3D();
		Assert.Equal(new Vector2(0, -150), rect.anchoredPosition);
	}

	[Fact]
	public void ReactivatedSoundKeepsMusicMuted()
	{
		SoundUtils.instance.muteMusic(true);
		SoundUtils.instance.deactivate();
		SoundUtils.instance.activate();
		Assert.False(SoundUtils.instance.hasMusic);
		Assert.Equal(0f, SoundUtils.instance.audioSourceEmitterMusic.GetComponent<AudioSource>().volume);
		// Unmuted again because SoundUtils.instance is shared with every other test.
		SoundUtils.instance.muteMusic(false);
	}
}
