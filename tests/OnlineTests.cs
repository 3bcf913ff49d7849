/*
 * Integration tests that start a real GameServer and connect UnitySocketClient instances to it the
 * way the lobby, create-room and cast screens do. Nothing pumps the sockets by itself: until calls
 * update on every client in clients about every 10 ms, so packet handlers and connect callbacks
 * run on the test thread between polls of the condition being waited for. The constructor sets and
 * Dispose resets the static state these waits read (Config.GAME_PORT, scene names, pending state,
 * the global command queue and ModelLocator's connections), and every client opened is added to
 * clients so Dispose can disconnect it before the server stops. The Engine collection keeps these
 * tests from running in parallel with other classes that share the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.Server;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class OnlineTests : IDisposable
{
	/// <summary>
	/// The process-wide ModelLocator; its connections and selfPlayerInfo outlive a test, which is
	/// why Dispose nulls the connections.
	/// </summary>
	private ModelLocator model = ModelLocator.getInstance();
	/// <summary>
	/// One log shared by the first server and any server restarted on the same port, so log.find in
	/// the reconnect test sees entries from both.
	/// </summary>
	private ServerLog log = new ServerLog();
	private GameServer server;
	/// <summary>
	/// Every client a test opens, so until can pump them all and Dispose can disconnect them.
	/// </summary>
	private List<UnitySocketClient> clients = new List<UnitySocketClient>();

	public OnlineTests()
	{
		// Port 0 is passed and the listening port is read back from server.Port after Start, so
		// clients built afterward through Config.GAME_PORT reach this server.
		server = new GameServer(0, log);
		server.Start();
		Config.GAME_PORT = server.Port;
		// The tests wait on pendingState, pendingScene and globalCommandsQueue, so these are
		// cleared first; otherwise a value left by an earlier test could satisfy a wait at once.
		Scenes.currentSceneName = "LoggedLobbyScene";
		LoggedLobbyScene.pendingState = string.Empty;
		OblalinMonoBehaviour.pendingScene = string.Empty;
		OblalinMonoBehaviour.globalCommandsQueue.Clear();
	}

	public void Dispose()
	{
		// Clients are disconnected before server.Stop below, while the server is still up.
		foreach (UnitySocketClient c in clients) c.Disconnect(false, true);
		model.connection = null;
		model.watchConnection = null;
		MonopolyScene.pendingWatchResult = 0;
		SceneManager.LoadScene("InitScene");
		server.Stop();
		Scenes.currentSceneName = "InitScene";
		OblalinMonoBehaviour.pendingScene = string.Empty;
		OblalinMonoBehaviour.globalCommandsQueue.Clear();
	}

	/// <summary>Polls every connection, as OblalinMonoBehaviour does each frame, until done.</summary>
	private bool until(Func<bool> done)
	{
		// At most 500 rounds of update plus a 10 ms sleep, about five seconds; the condition is
		// checked before each round, so a wait that is already satisfied pumps nothing. ToArray
		// takes a snapshot because enumerating the List directly would throw if a handler added a
		// client during update.
		for (int i = 0; i < 500 && !done(); i++)
		{
			foreach (UnitySocketClient c in clients.ToArray()) c.update();
			Thread.Sleep(10);
		}
		// The condition is evaluated once more after the last round, so a timeout returns false
		// and the caller's Assert.True fails.
		return done();
	}

	/// <summary>The lobby's connection, made as LoggedLobbyScene.realInit makes it.</summary>
	private void enterLobby(string nickname, int id, string externalID)
	{
		model.selfPlayerInfo.nickname = nickname;
		model.selfPlayerInfo.id = id;
		model.selfPlayerInfo.externalID = externalID;
		// Handlers and callbacks are attached before Connect, so packets arriving right after the
		// connection is made are not missed.
		model.connection = new UnitySocketClient(Config.BGO_HOST, Config.GAME_PORT);
		model.connection.RegisterPacketHandler(Commands.GAME_STARTING, model.onGameStarting);
		model.connection.RegisterPacketHandler(Commands.ACCEPT_FB_GAME_RESPONSE, model.onAcceptNewFBGame);
		model.connection.RegisterPacketHandler(Commands.FB_GAME_ABORTED_RESPONSE, model.onFBGameAborted);
		model.connection.onConnectCallback = model.onConnect;
		model.connection.onFailedCallback = model.onFailed;
		model.connection.onDisconnectCallback = model.onDisconnected;
		model.connection.Connect();
		clients.Add(model.connection);
		Assert.True(until(() => LoggedLobbyScene.pendingState == "logged"));
		// Status 2 from the server's online query confirms it registered this player under the
		// external ID, not only that the socket opened.
		Assert.Equal(2, online(model.connection, externalID));
	}

	/// <summary>Another player's client; the packets named reach got.</summary>
	private UnitySocketClient player(string nickname, int id, string externalID, List<Packet> got, params string[] names)
	{
		UnitySocketClient c = new UnitySocketClient(Config.BGO_HOST, Config.GAME_PORT);
		// Each named packet is appended to got in arrival order; the tests index got by that
		// order.
		foreach (string name in names) c.RegisterPacketHandler(name, got.Add);
		bool joined = false;
		// Registration is sent from the connect callback, and joined becomes true only after that
		// Send; the online check that follows is what confirms the server processed it.
		c.onConnectCallback = isReconnect =>
		{
			c.Send("new player", new NewPlayer(nickname, id, string.Empty, 1200, externalID, "male", "100", 0, "android", "EN", false, 0));
			joined = true;
		};
		c.Connect();
		clients.Add(c);
		Assert.True(until(() => joined));
		Assert.Equal(2, online(c, externalID));
		return c;
	}

	/// <summary>The status "get facebook online" answers for a player (2: free, 1: playing, 0: offline).</summary>
	private int online(UnitySocketClient c, string externalID)
	{
		FBOnlineFriendsCmd answer = null;
		// The answer is captured in a local; the external ID must parse as a long ("1001" becomes
		// 1001L), and Single throws unless the reply lists exactly one friend.
		c.RegisterPacketHandler(Commands.FB_ONLINE_FRIENDS_RESPONSE, p => answer = (FBOnlineFriendsCmd)p.message);
		c.Send("get facebook online", new GetOnlineFacebookFriends(new[] { long.Parse(externalID) }));
		Assert.True(until(() => answer != null));
		return answer.friends.Single().online;
	}

	private GameObject child(GameObject parent, string name)
	{
		// Builds the named hierarchy the scene scripts look up, one parented object per call, and
		// returns the new child so calls can nest.
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>Ann's room, made as CreateRoomScene asks for it.</summary>
	private int newTable()
	{
		enterLobby("Ann", 1, "1001");
		// roomID stays 0 until the NEW_TABLE_RESPONSE handler stores the server's room number, so
		// any positive value means the answer has arrived.
		int roomID = 0;
		model.connection.RegisterPacketHandler(Commands.NEW_TABLE_RESPONSE, p => roomID = ((NewTableResponseCmd)p.message).roomID);
		model.connection.Send("new table", new NewTable("regular", 3, string.Empty, new NewTableCustomData(2000, true, false, false, true, false)), 0);
		Assert.True(until(() => roomID > 0));
		return roomID;
	}

	/// <summary>A TV enters the room's code on CastScene (its objects, its script on /Scripts), then joins as MonopolyScene.Start's isWatch branch does.</summary>
	private void watch(int roomID)
	{
		GameObject canvas = new GameObject("UI Canvas");
		child(canvas, "TitleText").AddComponent<Text>();
		child(canvas, "PopupManager");
		child(child(canvas, "ConnectCanvas"), "Text").AddComponent<Text>();
		GameObject watchPanel = child(canvas, "WatchPanel");
		// The code panel starts hidden; its becoming active is the signal the wait below polls
		// for.
		watchPanel.SetActive(false);
		GameObject panel = child(watchPanel, "YellowPanel");
		foreach (string name in new[] { "TitleText", "MessageText", "CodeText" }) child(panel, name).AddComponent<Text>();
		Button join = child(panel, "WatchButton").AddComponent<Button>();
		child(join.gameObject, "Text").AddComponent<Text>();
		new GameObject("BackButton").AddComponent<Button>();
		// The typed code is "1" followed by the room number, so room 42 is entered as "142".
		new GameObject("CodeInputField").AddComponent<InputField>().text = "1" + roomID;
		new GameObject("Scripts").AddComponent<CastScene>();

		// its connection's onConnect shows the code panel
		Assert.True(StandIns.framesUntil(() => watchPanel.activeSelf));
		// model.watchConnection is opened by CastScene, not by this method, so it can only be
		// added to clients once the panel shows that it exists.
		clients.Add(model.watchConnection);
		// Clicking join records the scene switch; one Engine.Frame carries it out, after which
		// MonopolyScene is expected to be the current scene.
		join.OnPointerClick(null);
		Engine.Frame();
		Assert.Equal("MonopolyScene", Scenes.currentSceneName);

		// A MonopolyScene on an inactive object takes the watcher's GAME packets through
		// onGameCommand; the fresh queue makes the tests' indexes start at 0.
		GameObject view = new GameObject("MonopolyScene");
		view.SetActive(false);
		MonopolyScene._commandsQueue = new ThreadSafeList<GamePacket>();
		model.watchConnection.RegisterPacketHandler(Commands.GAME, view.AddComponent<MonopolyScene>().onGameCommand);
		// Sends model.roomID rather than the roomID argument, so this depends on the value the
		// cast flow left in the model.
		model.watchConnection.Send("add_watcher", new Ready(model.roomID, new Extras()), 0);
	}

	[Fact]
	public void ATvWatchingASeatedRoomByItsCodeGetsItsPlayersStartAndChat()
	{
		int roomID = newTable();
		List<Packet> got = new List<Packet>();
		model.connection.RegisterPacketHandler(Commands.GAME, got.Add);
		model.connection.Send("ready", new Ready(roomID, new Extras()), 0);
		// With Ann alone ready, her connection is expected to receive exactly two GAME packets
		// before the TV joins.
		Assert.True(until(() => got.Count == 2));

		watch(roomID);
		// The watcher gets the same two in order: players_info listing only Ann, then start.
		Assert.True(until(() => MonopolyScene._commandsQueue.Count == 2));
		Assert.Equal("Ann", ((PlayersInfoCmd)MonopolyScene._commandsQueue[0].message).playersInfo.Single().nickname);
		Assert.Equal("start", MonopolyScene._commandsQueue[1].gamename);

		// Chat sent to the room reaches the watcher as the third queued command.
		model.connection.SendGame("room_message", new ChatRoomRequestCmd("hello"), roomID);
		Assert.True(until(() => MonopolyScene._commandsQueue.Count == 3));
		Assert.Equal("hello", ((ChatRoomCmd)MonopolyScene._commandsQueue[2].message).message);
	}

	[Fact]
	public void WatchingARoomThatHasNotStartedAnswers18()
	{
		watch(newTable());
		// Nobody has readied in the new room, so the watch is refused; pendingWatchResult starts
		// at 0 because Dispose resets it.
		Assert.True(until(() => MonopolyScene.pendingWatchResult == BaseErrorCodes.WATCH_FAIL_ROOM_NOT_PLAYING));
	}

	[Fact]
	public void TwoSeekersGetGameStartingAndTheirRoomSeatsThemOnceBothAreReady()
	{
		enterLobby("Ann", 1, "1001");
		List<Packet> got = new List<Packet>();
		// Bob registers GAME_STARTING and GAME, so got fills as game starting (0), players_info
		// (1) and start (2).
		UnitySocketClient bob = player("Bob", 2, "2002", got, Commands.GAME_STARTING, Commands.GAME);

		model.connection.Send("find room", 0);
		bob.Send("find room", 0);

		// Ann's side is seen through the model handlers (pending scene, roomID, gameType, the
		// roomID scene parameter), Bob's through his first packet; both must name the same room.
		Assert.True(until(() => OblalinMonoBehaviour.pendingScene == "MonopolyScene" && got.Count == 1));
		Assert.Equal(((GameStartingCmd)got[0].message).roomID, model.roomID);
		Assert.Equal(model.roomID.ToString(), Scenes.getParam("roomID"));
		Assert.Equal("regular", model.gameType);

		model.connection.Send("ready", new Ready(model.roomID, new Extras()), 0);
		bob.Send("ready", new Ready(model.roomID, new Extras()), 0);
		Assert.True(until(() => got.Count == 3));
		GamePacket info = (GamePacket)got[1];
		Assert.Equal("players_info", info.gamename);
		Assert.Equal(model.roomID, info.toRoomID);
		PlayerInfo[] players = ((PlayersInfoCmd)info.message).playersInfo;
		// Sorted before comparing, so the assertion does not depend on seat order.
		Assert.Equal(new[] { "Ann", "Bob" }, players.Select(p => p.nickname).OrderBy(n => n));
		Assert.Equal("start", ((GamePacket)got[2]).gamename);
	}

	[Fact]
	public void CreatingARoomIsAnsweredWithItsRoom()
	{
		enterLobby("Ann", 1, "1001");
		List<Packet> got = new List<Packet>();
		model.connection.RegisterPacketHandler(Commands.NEW_TABLE_RESPONSE, got.Add);

		model.connection.Send("new table", new NewTable("regular", 3, string.Empty, new NewTableCustomData(2000, true, false, false, true, false)), 0);

		Assert.True(until(() => got.Count == 1));
		NewTableResponseCmd answer = (NewTableResponseCmd)got[0].message;
		Assert.Equal(BaseErrorCodes.ERRCODE_NO_ERROR, answer.errorCode);
		Assert.False(answer.isStarting);
		Assert.True(answer.roomID > 0);
	}

	[Fact]
	public void FiveSavedPlayersOnTheCreateRoomScreenTurnTheFastGameOffAndLockIt()
	{
		// CreateRoomScene's objects, its script on /Scripts; the menus' prefabs carry their scripts
		SceneManager.LoadScene("CreateRoomScene");
		// The saved player count is set before the frame that runs CreateRoomScene's startup,
		// which reads it.
		PlayerPrefs.SetInt("mpNumPlayers", 5);
		Resources.Load<GameObject>("Prefabs/PawnsMenu").AddComponent<PawnsMenuMono>();
		Resources.Load<GameObject>("Prefabs/BoardMenu").AddComponent<BoardsMenuMono>();
		GameObject canvas = new GameObject("UI Canvas");
		foreach (string name in new[] { "PopupManager", "CoinsPanel", "PawnsImagePanel", "BoardsImagePanel" }) child(canvas, name);
		GameObject dices = child(canvas, "DicesImagePanel");
		// The dice panel starts inactive; DicesMenu is created under it.
		dices.SetActive(false);
		child(dices, "DicesMenu").AddComponent<DicesMenuMono>();
		foreach (string name in new[] { "BackButton", "CreateButton", "PawnButton", "BoardButton", "DiceButton", "2Players", "3Players", "4Players", "5Players", "6Players" })
		{
			GameObject button = new GameObject(name);
			button.AddComponent<Button>();
			button.AddComponent<Image>();
			child(button, "Text").AddComponent<Text>();
		}
		foreach (string name in new[] { "MoneySlider", "PasswordImprovedToggle", "FastGameImprovedToggle", "RentImprovedToggle", "PreboughtImprovedToggle", "SpeedDiceImprovedToggle" })
		{
			GameObject slider = new GameObject(name);
			slider.AddComponent<Slider>();
			child(slider, "Text").AddComponent<Text>();
			// Each slider gets two Text children, both named Text.
			child(slider, "Text").AddComponent<Text>();
		}
		new GameObject("PasswordInputField").AddComponent<InputField>();
		foreach (string name in new[] { "PlayersText", "SettingsText", "TitleText", "PasswordText", "FastGameText", "JailRentText", "PreboughtText", "SpeedGameText" })
			new GameObject(name).AddComponent<Text>();
		new GameObject("Scripts").AddComponent<CreateRoomScene>();
		Engine.Frame();
		// Deleted right after the frame so the saved count of 5 cannot leak into later tests.
		PlayerPrefs.DeleteAll();

		Slider fastGame = GameObject.Find("FastGameImprovedToggle").GetComponent<Slider>();
		// With five players saved, the fast-game slider is expected at 0 and not interactable.
		Assert.Equal(0, fastGame.value);
		Assert.False(fastGame.interactable);
	}

	[Fact]
	public void AFriendsGameInvitationReachesTheInvitedAndItsAcceptanceStartsTheGame()
	{
		enterLobby("Ann", 1, "1001");
		List<Packet> got = new List<Packet>();
		UnitySocketClient bob = player("Bob", 2, "2002", got, Commands.GAME_STARTING);

		// Participant 1001 is Ann's external ID, so the invitation is addressed to her lobby
		// connection.
		bob.Send("new fb table", new NewFBTable(new[] { new FBParticipant(1001) }, "regular", new NewFBTableCustomData(1500, true, false, false, false)));

		// Ann's ACCEPT_FB_GAME_RESPONSE handler, model.onAcceptNewFBGame, is expected to put the
		// invitation on the global queue rather than act on it at once.
		Assert.True(until(() => OblalinMonoBehaviour.globalCommandsQueue.Count == 1));
		Packet invitation = OblalinMonoBehaviour.globalCommandsQueue[0];
		Assert.Equal(Commands.ACCEPT_FB_GAME_RESPONSE, invitation.name);
		FBGameResponseCmd invite = (FBGameResponseCmd)invitation.message;
		Assert.Equal("Bob", invite.creatorNickname);

		// Accepting with the creator's ID starts the game; both sides then report the same room,
		// as in the matchmaking test.
		model.connection.Send("fb game response", new FBInviteGameResponse(true, invite.creatorID));
		Assert.True(until(() => OblalinMonoBehaviour.pendingScene == "MonopolyScene" && got.Count == 1));
		Assert.Equal(((GameStartingCmd)got[0].message).roomID, model.roomID);
	}

	[Fact]
	public void ADroppedConnectionCallsOnDisconnectedAndReconnectsAfterReconnectTime()
	{
		int reconnectTime = Config.RECONNECT_TIME;
		// Shortened to 100 so the reconnect fits inside until's five-second window; the finally
		// restores the shared setting even if an assertion fails.
		Config.RECONNECT_TIME = 100;
		try
		{
			enterLobby("Ann", 1, "1001");
			// Kept so the restarted server listens on the same port the client keeps retrying.
			int port = server.Port;

			server.Stop();
			Assert.True(until(() => LoggedLobbyScene.pendingState == "reconnect"));
			Assert.False(model.connection.isConnected);

			server = new GameServer(port, log);
			server.Start();
			Assert.True(until(() => LoggedLobbyScene.pendingState == "logged"));
			// The shared log must hold a "reconnect player" request, showing the client rejoined
			// as a reconnect rather than as a new connection.
			Assert.NotNull(log.find("\"name\":\"reconnect player\""));
			Assert.Equal(2, online(model.connection, "1001"));
		}
		finally
		{
			Config.RECONNECT_TIME = reconnectTime;
		}
	}
}
