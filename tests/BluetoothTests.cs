using System;
using System.Collections.Generic;
using System.Threading;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Server;
using Oblalin.server;
using RDBackendPlugin;
using Xunit;

// A host and a joiner on the stand-in link (TCP on 127.0.0.1, port picked by the OS).
[Collection("Engine")]
public class BluetoothTests : IDisposable
{
	private const string UUID = "0a1a27e0-0e06-4f73-a43b-0b2a745985a8";
	private readonly BluetoothManager host = new BluetoothManager();
	private readonly BluetoothManager joiner = new BluetoothManager();
	private Dictionary<int, BTDevice> listed;
	private string startedGameType;

	public BluetoothTests()
	{
		BluetoothLink.Port = 0;
		host.init(true, UUID, devices => listed = devices, (isResume, gameType) => { });
		joiner.init(false, UUID, devices => { }, (isResume, gameType) => startedGameType = gameType);
		joiner.joinGame("Anna");
		pump(() => listed != null);
	}

	public void Dispose()
	{
		joiner.destroy();
		host.destroy();
	}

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

	[Fact]
	public void JoinersNameReachesTheHostsDevices()
	{
		KeyValuePair<int, BTDevice> joined = Assert.Single(listed);
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, joined.Key);
		Assert.Equal("Anna", joined.Value.name);
		Assert.Equal(new[] { SinglePlayerServer.PLAYER_ID, joined.Key }, host.getAllDevices(false).Keys);
	}

	[Fact]
	public void HostsGameStartingReachesTheJoinersStart()
	{
		host.sendToParticipants("bt_game_starting", new BluetoothGameStarting("ChristmasBoard"));
		pump(() => startedGameType != null);

		Assert.Equal("ChristmasBoard", startedGameType);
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
		Assert.Equal(SinglePlayerServer.PLAYER_ID + 1, atHost[0][2]);

		host.sendTo(SinglePlayerServer.PLAYER_ID + 1, "current_player_turn", new CurrentPlayerCmd(SinglePlayerServer.PLAYER_ID + 1, true, false, false));
		host.sendToParticipants("players_info", new PlayersInfoCmd(new PlayerInfo[] { new PlayerInfo(9, "Host", "", "male", false, "0", "android", new Extras(), 1) }, "regular"));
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
		Assert.Empty(host.getAllDevices(true));
	}
}
