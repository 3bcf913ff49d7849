/*
 * Drives two BluetoothManager instances in one process, a host and a joiner named Anna, and checks
 * what crosses the link between them. The constructor links the pair and waits until the host
 * lists the joiner. After that, pump stands in for the frame loop, calling update on both until a
 * test's condition holds. Tests that need a running game call hostGame, which points the shared
 * singletons (CommandHandler, ModelLocator, the static command queue, EasyTimer's view index) at a
 * fresh host controller. Dispose leaves that game and destroys both managers. The Engine
 * collection keeps these tests from running in parallel with the others in it, since they share
 * that static state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.Server;
using RDBackendPlugin;
using UnityEngine;
using Xunit;

// A host and a joiner on the stand-in link (TCP on 127.0.0.1, port picked by the OS).
[Collection("Engine")]
public class BluetoothTests : IDisposable
{
	private const string UUID = "0a1a27e0-0e06-4f73-a43b-0b2a745985a8";
	/// <summary>
	/// HOST is SinglePlayerServer.PLAYER_ID and ANNA the next id, which the joiner is expected to
	/// get (see JoinersNameReachesTheHostsDevices).
	/// </summary>
	private static readonly int HOST = SinglePlayerServer.PLAYER_ID, ANNA = SinglePlayerServer.PLAYER_ID + 1;
	private readonly BluetoothManager host = new BluetoothManager();
	private readonly BluetoothManager joiner = new BluetoothManager();
	/// <summary>
	/// Set by the host's device callback to the list it last reported; HostDropsALostJoiner expects
	/// it to be empty once the joiner is gone.
	/// </summary>
	private Dictionary<int, BTDevice> listed;
	/// <summary>
	/// Set by the joiner's start callback; it stays null until the host's game-starting message
	/// arrives.
	/// </summary>
	private string startedGameType;
	private MonopolyScene view;

	public BluetoothTests()
	{
		BluetoothLink.Port = 0;
		host.init(true, UUID, devices => listed = devices, (isResume, gameType) => { });
		joiner.init(false, UUID, devices => { }, (isResume, gameType) => startedGameType = gameType);
		joiner.joinGame("Anna");
		// Holds the constructor until the host has reported the joiner, so each test body starts
		// with a linked pair; a timeout here fails the test before its body runs.
		pump(() => listed != null);
	}

	public void Dispose()
	{
		// view is set only by hostGame, so tests that never host a game skip this.
		if (view != null)
		{
			view.leaveGame();
			EasyTimer.CurrentViewIndex++;
			UnityEngine.Object.Destroy(view.gameObject);
		}
		// Also runs when a test has already destroyed one of the managers itself.
		joiner.destroy();
		host.destroy();
	}

	/// <summary>
	/// Alternates joiner and host updates every 5 ms for up to 10 s of wall clock, about 2000
	/// rounds at most. done is checked once more after the loop, so a condition met at the last
	/// moment still passes, and a timeout fails through Assert.True.
	/// </summary>
	private void pump(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			joiner.update();
			host.update();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// The host's game made as MonopolyScene.Start makes it; the view is a disabled MonopolyScene component.
	private SinglePlayerController hostGame()
	{
		view = new GameObject("Scripts").AddComponent<MonopolyScene>();
		view.enabled = false;
		// A fresh static queue, so queued sees only the commands of this game.
		MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();
		CommandHandler.getInstance().view = view;
		// The shared ModelLocator is switched to Bluetooth mode with this host before the
		// controller is built.
		ModelLocator.getInstance().mode = ModelLocator.BLUETOOTH;
		ModelLocator.getInstance().bluetoothManager = host;
		EasyTimer.CurrentViewIndex++;
		SinglePlayerServer.robotLevels = new int[] { 2 };
		view._singlePlayerController = new SinglePlayerController(false, true, CommandHandler.getInstance(), 2, 0, 1500, false, false, false, false, false);
		// Registers the host's device list, which holds PLAYER_ID and PLAYER_ID + 1, as the game's
		// players.
		view._singlePlayerController.setBluetoothPlayers(host.getAllDevices(false));
		return view._singlePlayerController;
	}

	// The last command of this name that the host's view got.
	private Message queued(string name)
	{
		// Walks the whole queue and keeps the last match, giving null when none was queued; the
		// callers' casts then fail the test with an exception.
		Message found = null;
		foreach (GamePacket p in MonopolyScene._commandsQueue)
		{
			found = p.gamename == name ? p.message : found;
		}
		return found;
	}

	[Fact]
	public void JoinersNameReachesTheHostsDevices()
	{
		// Assert.Single also fails if the joiner was listed twice.
		KeyValuePair<int, BTDevice> joined = Assert.Single(listed);
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, joined.Key);
		Assert.Equal("Anna", joined.Value.name);
		// The full list starts with the host's own id, followed by the joiner's.
		Assert.Equal(new[] { SinglePlayerServer.PLAYER_ID, joined.Key }, host.getAllDevices(false).Keys);
	}

	[Fact]
	public void HostsGameStartingReachesTheJoinersStart()
	{
		host.sendToParticipants("bt_game_starting", new BluetoothGameStarting("ChristmasBoard"));
		pump(() => startedGameType != null);

		Assert.Equal("ChristmasBoard", startedGameType);
		// Joining sets selfPlayerInfo.id on the shared ModelLocator to the joiner's id.
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, ModelLocator.getInstance().selfPlayerInfo.id);
	}

	[Fact]
	public void GameCommandsTravelBetweenJoinerAndHost()
	{
		List<object[]> atHost = new List<object[]>();
		List<object[]> atJoiner = new List<object[]>();
		host.onGameCommand = (name, message, playerID) => atHost.Add(new object[] { name, message, playerID });
		joiner.onGameCommand = (name, message, playerID) => atJoiner.Add(new object[] { name, message, playerID });

		joiner.sendToServer("roll_dices_request", new RollDicesRequestCmd());
		pump(() => atHost.Count == 1);
		Assert.Equal("roll_dices_request", atHost[0][0]);
		Assert.IsType<RollDicesRequestCmd>(atHost[0][1]);
		// The host sees the joiner's id as the sender.
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, atHost[0][2]);

		host.sendTo(SinglePlayerServer.PLAYER_ID + 1, "current_player_turn", new CurrentPlayerCmd(SinglePlayerServer.PLAYER_ID + 1, true, false, false));
		host.sendToParticipants("players_info", new PlayersInfoCmd(new PlayerInfo[] { new PlayerInfo(9, "Host", "", "male", false, "0", "android", new Extras(), 1) }, "regular"));
		// The asserts index atJoiner by send order, so the two commands must arrive in the order
		// they were sent.
		pump(() => atJoiner.Count == 2);
		CurrentPlayerCmd turn = Assert.IsType<CurrentPlayerCmd>(atJoiner[0][1]);
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, turn.currentPlayerID);
		Assert.True(turn.enableRoll);
		PlayersInfoCmd info = Assert.IsType<PlayersInfoCmd>(atJoiner[1][1]);
		Assert.Equal("Host", info.playersInfo[0].nickname);
		Assert.Equal("regular", info.gameType);
	}

	[Fact]
	public void LostLinkCallsOnDisconnect()
	{
		bool hostLost = false, joinerLost = false;
		host.onDisconnect = () => hostLost = true;
		joiner.onDisconnect = () => joinerLost = true;

		host.destroy();
		pump(() => joinerLost);
		// Destroying the host calls onDisconnect on the joiner only, not on the host that left.
		Assert.False(hostLost);
	}

	[Fact]
	public void HostDropsALostJoiner()
	{
		bool hostLost = false;
		host.onDisconnect = () => hostLost = true;

		joiner.destroy();
		pump(() => hostLost);
		Assert.Empty(listed);
		// Empty although getAllDevices(false) lists the host's own id while the joiner is linked.
		Assert.Empty(host.getAllDevices(true));
	}

	// a company has no rent table and travels with "rents":null
	[Fact]
	public void CompanysOwnerReachesTheJoiner()
	{
		UpdatePropertiesCmd update = null;
		// Keeps the latest UpdatePropertiesCmd; any other message leaves the previous value in
		// place through ??.
		joiner.onGameCommand = (name, message, playerID) => update = message as UpdatePropertiesCmd ?? update;
		SinglePlayerController server = hostGame();
		// Ownership is set before startGame, so the first property update already carries Anna as
		// owner. On the joiner's side company1 appears as "land12".
		server.properties.First(p => p.id == "company1").ownerID = ANNA;
		server.startGame();
		pump(() => update != null);

		// Single also checks that Anna owns nothing else.
		PropertyCmd company = update.players.First(p => p.playerID == ANNA).properties.Single();
		Assert.Equal(new object[] { "land12", "company", ANNA, null }, new object[] { company.id, company.type, company.ownerID, company.rents });
	}

	// the jailed host rolls 5+3 and so passes the turn to Anna when his dice have rolled
	[Fact]
	public void DelayedTurnReachesTheJoinerNoSoonerThanItsTimeout()
	{
		List<object[]> got = new List<object[]>();
		Stopwatch clock = Stopwatch.StartNew();
		// Each entry holds the message and the milliseconds since the clock started, which was
		// before the game was set up.
		joiner.onGameCommand = (name, message, playerID) => got.Add(new object[] { message, clock.ElapsedMilliseconds });
		SinglePlayerController server = hostGame();
		server.tutorialMode = true;
		// Tutorial mode with the tutorial sequence reset gives the fixed 5+3 roll named above.
		RollGenerator.resetTutorial();
		server.startGame();
		// Set after startGame, so the host is jailed on the turn he rolls for.
		server.getPlrData(HOST).jailNumTurnsSkip = 2;
		server.handleCommand(HOST, "roll_dices_request", new RollDicesRequestCmd());
		Func<object[], bool> annasTurn = g => g[0] is CurrentPlayerCmd && ((CurrentPlayerCmd)g[0]).currentPlayerID == ANNA;
		pump(() => got.Any(annasTurn));

		object[] turn = got.First(annasTurn);
		Assert.Equal(2000, ((Message)turn[0]).timeout);
		// The clock started before the game was built, so this bounds the arrival time from below
		// only, with setup time included.
		Assert.True((long)turn[1] >= 2000);
	}

	[Fact]
	public void LeavingHostsJoinerGetsOnDisconnect()
	{
		bool joinerLost = false;
		joiner.onDisconnect = () => joinerLost = true;
		// Sets view, so Dispose calls leaveGame on it a second time.
		hostGame();

		view.leaveGame();
		pump(() => joinerLost);
	}

	// saved after his roll onto blue1, which nobody owns: resumed, he is offered it again and not the roll
	[Fact]
	public void ResumedTurnOffersTheRolledPlayersLandAgain()
	{
		SinglePlayerController server = hostGame();
		server.startGame();
		server.getPlrData(HOST).rolled = true;
		// The host has rolled and stands on place 8, which is blue1.
		server.getPlrData(HOST).placeIndex = 8;
		// The save is round-tripped through WrapSerializer to get the GameState that restoreGame
		// takes.
		GameState state = (GameState)WrapSerializer.DeserializeObject(server.save(), typeof(GameState));
		state.currentPlayerID = HOST;
		server.leave();
		// The old controller has left, and a new one with other constructor values replaces it on
		// the view.
		server = view._singlePlayerController = new SinglePlayerController(false, true, CommandHandler.getInstance(), 0, 0, 0, false, false, false, false, false);
		server.setBluetoothPlayers(host.getAllDevices(false));
		server.restoreGame(state);

		Assert.False(((CurrentPlayerCmd)queued("current_player_turn")).enableRoll);
		Assert.Equal(8, ((BuyAuctionCmd)queued("buy_auction_please")).landID);
		server.handleCommand(HOST, "roll_dices_request", new RollDicesRequestCmd());
		// A second roll in the resumed turn is answered with error code 2.
		Assert.Equal(2, queued("roll_dices_response").errorCode);
	}
}
