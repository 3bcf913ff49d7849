using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using FireSocket.Packets;
using Oblalin.Server;
using RDBackendPlugin;
using RDBackendPlugin.Commands;
using SimpleLongJSON;

/// <summary>
/// Bluetooth game link. The host is player SinglePlayerServer.PLAYER_ID; it numbers joiners PLAYER_ID + 1,
/// + 2, ... in join order and relays game commands between them and the local rules server. A joiner
/// sends its requests to the host. Each message travels as {"name", "playerID", "message"}, where
/// playerID is the joiner's id and message is serialized like the socket client's. Sends are queued and
/// everything is sent and delivered by update(), on the main thread; a joiner hands on each game command
/// once its message's timeout (ms) is over, as CommandHandler.handleAsyncCommand does for the host's view.
/// </summary>
public class BluetoothManager
{
    public Action<string, object, int> onGameCommand;

    public Action onDisconnect;

    /// <summary>
    /// The link; null when it could not be opened (a joiner that found no host).
    /// </summary>
    public BluetoothLink server;

    private bool isHost;
    private Action<Dictionary<int, BTDevice>> onDevicesList;
    private Action<bool, string> onStart;

    // Player id to device: the host's own entry first, then the joiners in join order.
    private Dictionary<int, BTDevice> devices = new Dictionary<int, BTDevice>();
    private int nextPlayerID;

    // Joiner: the host it is linked to and the player id the host gave it.
    private BTDevice hostDevice;
    private int selfPlayerID;

    private ConcurrentQueue<SendQueueItem> sendQueue = new ConcurrentQueue<SendQueueItem>();

    // Joiner: game commands by the time they fall due, those due at the same time in arrival order.
    private List<KeyValuePair<DateTime, Action>> delayed = new List<KeyValuePair<DateTime, Action>>();

    public BluetoothManager()
    {
    }

    public void init(bool isHost, string uuid, Action<Dictionary<int, BTDevice>> onDevicesList, Action<bool, string> onStart)
    {
        this.isHost = isHost;
        this.onDevicesList = onDevicesList;
        this.onStart = onStart;

        server = new BluetoothLink(uuid);
        if (isHost)
        {
            try
            {
                server.StartHost();
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Utils.trace("[ERROR][BT] Unable to host: " + e.Message);
                server = null;
                return;
            }
            devices[SinglePlayerServer.PLAYER_ID] = new BTDevice(0, 0, 0, string.Empty, string.Empty, string.Empty);
            nextPlayerID = SinglePlayerServer.PLAYER_ID + 1;
        }
        else
        {
            int connectionID = server.Connect();
            if (connectionID < 0)
            {
                Utils.trace("[ERROR][BT] No host found");
                server = null;
                return;
            }
            hostDevice = new BTDevice(0, connectionID, 0, string.Empty, string.Empty, string.Empty);
        }
    }

    public void joinGame(string playerName)
    {
        ModelLocator model = ModelLocator.getInstance();
        sendToServer(Commands.BLUETOOTH_GAME_JOIN, new JoinBluetoothGame(playerName, model.selectedPawn, model.selectedDice));
    }

    /// <summary>
    /// The devices by player id; onlyJoined leaves out the host's own entry.
    /// </summary>
    public Dictionary<int, BTDevice> getAllDevices(bool onlyJoined)
    {
        Dictionary<int, BTDevice> result = new Dictionary<int, BTDevice>();
        lock (devices)
        {
            foreach (KeyValuePair<int, BTDevice> pair in devices)
            {
                if (!onlyJoined || pair.Key != SinglePlayerServer.PLAYER_ID)
                {
                    result.Add(pair.Key, pair.Value);
                }
            }
        }
        return result;
    }

    public void sendToServer(string name, object message)
    {
        if (hostDevice != null)
        {
            send(hostDevice, selfPlayerID, name, message);
        }
    }

    public void sendTo(int clientID, string name, object message)
    {
        Dictionary<int, BTDevice> joined = getAllDevices(true);
        if (joined.ContainsKey(clientID))
        {
            send(joined[clientID], clientID, name, message);
        }
    }

    public void sendToParticipants(string name, object message)
    {
        foreach (KeyValuePair<int, BTDevice> pair in getAllDevices(true))
        {
            send(pair.Value, pair.Key, name, message);
        }
    }

    public void sendToOtherParticipants(int exceptClientID, string name, object message)
    {
        foreach (KeyValuePair<int, BTDevice> pair in getAllDevices(true))
        {
            if (pair.Key != exceptClientID)
            {
                send(pair.Value, pair.Key, name, message);
            }
        }
    }

    public void update()
    {
        if (server == null)
        {
            return;
        }

        int connectionID;
        byte[] data;
        LinkEvent linkEvent;
        while ((linkEvent = server.Receive(out connectionID, out data)) != LinkEvent.Nothing)
        {
            if (linkEvent == LinkEvent.Data)
            {
                onData(connectionID, data);
            }
            else if (linkEvent == LinkEvent.Disconnected)
            {
                onLinkLost(connectionID);
            }
            // A handler may have destroyed the link.
            if (server == null)
            {
                return;
            }
        }

        while (delayed.Count > 0 && delayed[0].Key <= DateTime.Now)
        {
            Action deliver = delayed[0].Value;
            delayed.RemoveAt(0);
            deliver();
            if (server == null)
            {
                return;
            }
        }

        SendQueueItem item;
        while (sendQueue.TryDequeue(out item))
        {
            server.Send(item.device.connectionID, item.data);
        }
    }

    public void destroy()
    {
        if (server != null)
        {
            server.Close();
            server = null;
        }
        lock (devices)
        {
            devices.Clear();
        }
        hostDevice = null;
        sendQueue = new ConcurrentQueue<SendQueueItem>();
        delayed.Clear();
    }

    private void send(BTDevice device, int playerID, string name, object message)
    {
        string text = "{\"name\":" + JsonConvert.ToString(name) + ",\"playerID\":" + playerID +
            ",\"message\":" + WrapSerializer.Serialize(message == null ? typeof(object) : message.GetType(), message) + "}";
        sendQueue.Enqueue(new SendQueueItem(device, Encoding.UTF8.GetBytes(text)));
    }

    private void onData(int connectionID, byte[] data)
    {
        JSONNode node = JSON.Parse(Encoding.UTF8.GetString(data));
        string name = node["name"].Value;
        int playerID = node["playerID"].AsInt;

        // The host receives requests; a joiner receives server messages and the host's bt_game_starting.
        Type type;
        if (!(isHost ? Commands.OpRequestCodeToPacketType : Commands.OpCodeToPacketType).TryGetValue(name, out type)
            && !Commands.OpRequestCodeToPacketType.TryGetValue(name, out type))
        {
            Utils.trace("[ERROR][BT] Unknown command " + name);
            return;
        }
        object message = WrapSerializer.DeserializeCommand(name, true, type, node["message"]);

        if (isHost)
        {
            onHostCommand(connectionID, name, message);
        }
        else
        {
            onJoinerCommand(playerID, name, message);
        }
    }

    private void onHostCommand(int connectionID, string name, object message)
    {
        int playerID = playerIDOf(connectionID);

        if (name == Commands.BLUETOOTH_GAME_JOIN)
        {
            JoinBluetoothGame join = (JoinBluetoothGame)message;
            if (playerID == 0)
            {
                playerID = nextPlayerID++;
            }
            lock (devices)
            {
                devices[playerID] = new BTDevice(0, connectionID, 0, join.name, join.pawnID, join.diceID);
            }
            if (onDevicesList != null)
            {
                onDevicesList(getAllDevices(true));
            }
            return;
        }

        if (playerID == 0)
        {
            Utils.trace("[ERROR][BT] " + name + " from a device that has not joined");
            return;
        }
        if (onGameCommand != null)
        {
            onGameCommand(name, message, playerID);
        }
    }

    private void onJoinerCommand(int playerID, string name, object message)
    {
        if (name == Commands.BLUETOOTH_GAME_STARTING)
        {
            // The host starts the game; this device plays as the id the host gave it.
            selfPlayerID = playerID;
            ModelLocator.getInstance().selfPlayerInfo.id = playerID;
            if (onStart != null)
            {
                onStart(false, ((BluetoothGameStarting)message).gameType);
            }
            return;
        }

        Message timed = message as Message;
        DateTime due = DateTime.Now.AddMilliseconds(timed != null && timed.timeout > 0 ? timed.timeout : 0);
        int index = delayed.Count;
        while (index > 0 && delayed[index - 1].Key > due)
        {
            index--;
        }
        delayed.Insert(index, new KeyValuePair<DateTime, Action>(due, () =>
        {
            if (onGameCommand != null)
            {
                onGameCommand(name, message, SinglePlayerServer.PLAYER_ID);
            }
        }));
    }

    private void onLinkLost(int connectionID)
    {
        if (isHost)
        {
            int playerID = playerIDOf(connectionID);
            if (playerID == 0)
            {
                return;
            }
            lock (devices)
            {
                devices.Remove(playerID);
            }
            if (onDevicesList != null)
            {
                onDevicesList(getAllDevices(true));
            }
        }
        else if (hostDevice == null || connectionID != hostDevice.connectionID)
        {
            return;
        }

        if (onDisconnect != null)
        {
            onDisconnect();
        }
    }

    // 0 when the connection has not joined.
    private int playerIDOf(int connectionID)
    {
        lock (devices)
        {
            foreach (KeyValuePair<int, BTDevice> pair in devices)
            {
                if (pair.Key != SinglePlayerServer.PLAYER_ID && pair.Value.connectionID == connectionID)
                {
                    return pair.Key;
                }
            }
        }
        return 0;
    }
}
