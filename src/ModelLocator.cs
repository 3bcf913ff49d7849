/*
 * Holds the client's shared state in a lazily created singleton: socket connections, the local
 * player's profile, coins, room, game mode, and price and lookup tables for boards, names, pawns
 * and dice. Its on-handlers react to connection and server events. Rather than working on a scene
 * directly, most of them load a scene or set a static pending flag on LoggedLobbyScene or
 * MonopolyScene. Others queue the packet on OblalinMonoBehaviour.globalCommandsQueue for the
 * running scene to pick up. seatIn and logout act through connection and only log or reset flags
 * when it is null.
 */
using System;

using Oblalin.Model;
using Oblalin.Server;
using Oblalin.Client;
using FireSocket.Packets.Incoming;
using System.Collections.Generic;

using UnityEngine;

using FireSocket.Packets;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

using System.Threading;
using Elnovex;
using UTNotifications;
public class ModelLocator {

    private static ModelLocator instance = null;

    public FireSocket.UnitySocketClient connection;

    public FireSocket.UnitySocketClient watchConnection;

    /// <summary>
    /// Board names; the same strings key boardPrices and boardNumbers and are what gameType holds.
    /// </summary>
    public string[] gameTypes =
        new string[] { "regular", "HelloweenBoard",
         "ChristmasBoard", "MonopolyBoard", "FancyBoard" ,"MessyBoard","SpilledBoard", "CrossBoard"
    };

    /// <summary>
    /// Start on the free board and name set; onGameStarting replaces gameType with the server's
    /// value.
    /// </summary>
    public string gameType = "regular";
    public string nameType = "world";

    public static string PASS_TO_PLAYER = "pass_to_player";

    public static string SINGLE_PLAYER = "single_player";

    public static string MULTIPLAYER   = "multiplayer";

    public static string BLUETOOTH     = "bluetooth";

    public string mode = string.Empty;

    public bool DEBUG = true;

    public bool facebookWaiting;

    public bool fbInited;

    public int minPlayers = 2;

    public int maxPlayers = 4;

    public int roomID;

    public bool clientDropped;

    public SelfPlayerInfo selfPlayerInfo = new SelfPlayerInfo();

    public bool loggedWithFacebook;

    public int numCoins;

    public OblalinMonoBehaviour currentMonoScene;

    public BluetoothManager bluetoothManager = new BluetoothManager();

    public UTNotifications.PushNotifications pushNotifications;

    public MonopolyScene view;

    public PlayerVO player = new PlayerVO();

    public PlayerVO currentPlayer;

    public string bidCurrentTimeString = string.Empty;

    public string roomLog = string.Empty;

    // ads

    public bool playedAd;

    public double lastAdPlayTime;

    public bool adReady;

    public bool enableAdsServerFlag = true;

    public bool enableLoginServerFlag = true;

    public bool showGenderSelector;
    // end ads

    public static int ROLE_GUEST                   = 1;

    public static int ROLE_REGISTERED              = 2;

    public static string JOIN_WAITING = "waiting";
    public static string JOIN_PLAYING = "playing";
    public static string JOIN_NONE    = "none";

    public bool seatedOut;

    public int SPEED_MOVE_AFTER_X = 7;


    public string selectedPawn = string.Empty;

    public List<string> selectedPawnsPNP = new List<string>();

    public string[] smallPawnsOrder = new string[] { "blue", "yellow", "green", "pink", "devil", "beer", "skull", "heels", "chip", "horse", "ball", "pisa", "palm", "eifell", "football", "smile" };


    /// <summary>
    /// Cost of each pawn by name, zero for the default. dicesPrices, boardPrices and namePrices
    /// below use the same name-to-cost shape.
    /// </summary>
    public Dictionary<string, int> pawnsPrices = new Dictionary<string, int>(){
        { "default_yellow", 0 },
        { "ball", 3 },
        { "beer", 3 },
        { "heels", 2 },
        { "football", 3 },
        { "eifell", 2 },
        { "pisa", 1 },
        { "skull", 3 },
        { "devil", 2 },
        { "smile", 2 },
        { "palm", 3 },
        { "chip", 2 },
        { "horse", 1 }
    };


    public string selectedDice = string.Empty;
    public Dictionary<string, int> dicesPrices = new Dictionary<string, int>(){
        { "default", 0 },
        { "DiceBlack", 2 },
        { "DiceBlue", 3 },
        { "DiceGreen", 3 },
        { "DicePink", 3 },
        { "DicePurple", 3 },
        { "DiceOrange", 3 },
        { "DiceRed", 3 },
        { "DiceYellow", 2 }
    };

    public Dictionary<string, int> boardPrices = new Dictionary<string, int>(){
        { "regular"        , 0 },
        { "HelloweenBoard" , 35},
        { "ChristmasBoard" , 39},
        { "MonopolyBoard"  , 20},
        { "FancyBoard"     , 15},
        { "MessyBoard"     , 13},
        { "SpilledBoard"   , 17},
        { "CrossBoard"     , 15},
    };

    public Dictionary<string, int> namePrices = new Dictionary<string, int>(){
        { "world"       , 0 },
        { "europe"      , 25},
        { "usa"         , 29},
        { "russia"      , 19},
        { "germany"     , 29},
        { "india"       , 17},
        { "china"       , 24},
        { "indonesia"   , 19}
    };

    /// <summary>
    /// Maps each board name to a number; the numbers do not follow the order of gameTypes.
    /// </summary>
    public Dictionary<string, int> boardNumbers = new Dictionary<string, int>(){
        { "ChristmasBoard" , 0},
        { "regular"        , 1},
        { "MonopolyBoard"  , 3},
        { "FancyBoard"     , 2},
        { "MessyBoard"     , 4},
        { "SpilledBoard"   , 5},
        { "CrossBoard"     , 6},
        { "HelloweenBoard" , 7}
    };

    /// <summary>
    /// Named colors as RGBA bytes, all with alpha 255, so fully opaque.
    /// </summary>
    public Dictionary<string, Color32> colors  =  new Dictionary<string, Color32>
    {
        { "brown" , new Color32(102, 051, 0, 255) },
        { "blue"  , new Color32(051, 204, 255, 255) },
        { "pink"  , new Color32(204, 051, 153, 255) },
        { "orange", new Color32(255, 102, 0, 255) },
        { "red"   , new Color32(255, 000, 000, 255) },
        { "yellow", new Color32(255, 255, 000, 255) },
        { "green" , new Color32(000, 153, 0, 255) },
        { "darkblue" , new Color32(51, 0, 255, 255) },
        { "grey" , new Color32(170,170,170,255) }
    };
    /// <summary>
    /// Creates the instance on first use and calls init; every caller then shares the same fields.
    /// </summary>
    public static ModelLocator getInstance()
    {
        if (instance == null)
        {
            instance = new ModelLocator();
            instance.init();
        }
        return instance;
    }

    public void init()
    {

    }

    public void onConnect( bool isReconnect )
    {
        Utils.trace("[INFO] onConnect isReconnect:"+isReconnect);
        clientDropped = false;

        // The event name depends on isReconnect. The version has its dots removed, so "1.2.3" is
        // sent as "123", and xp falls back to 0 when never stored.
        this.connection.Send(
            isReconnect ? "reconnect player" : "new player",
            new NewPlayer(this.selfPlayerInfo.nickname, this.selfPlayerInfo.id, this.selfPlayerInfo.avatar, this.selfPlayerInfo.eloPoints, this.selfPlayerInfo.externalID,
                this.selfPlayerInfo.gender, UnityEngine.Application.version.Replace(".", string.Empty), this.selfPlayerInfo.credits, Config.OS, Texts.inst.lang, this.selfPlayerInfo.vip, PlayerPrefs.GetInt("xp", 0))
        );

        // Outside the lobby the lobby scene is loaded; inside it, the lobby picks up the "logged"
        // state on its own.
        if (Scenes.currentSceneName != "LoggedLobbyScene")
        {
            Scenes.Load("LoggedLobbyScene", null );
        }
        else
        {
            LoggedLobbyScene.pendingState = "logged";
        }
    }

    public void onFailed( bool isReconnect )
    {
        Utils.trace("[INFO] onConnectFailed->>calling onDisconnect");
        // A failed connect takes the same path as a disconnect, sending the player to the lobby's
        // reconnect state.
        onDisconnected(isReconnect);
    }

    public void onDisconnected( bool isReconnect )
    {
        Utils.trace("[INFO] onDisconnected");

        if (Scenes.currentSceneName != "LoggedLobbyScene")
        {
            Scenes.Load("LoggedLobbyScene", null);
        }
        else
        {
            // Stops any pending seek before the lobby switches to its "reconnect" state.
            LoggedLobbyScene.cancelSeekTimer ();
            LoggedLobbyScene.pendingState = "reconnect";
        }
    }

    public void onConnectionOverriden(Packet packet)
    {
        Utils.trace("[INFO] onConnectionOverriden");

        if (Scenes.currentSceneName != "LoggedLobbyScene")
        {
            // Outside the lobby the connection is closed here before MonopolyScene is flagged; in
            // the lobby only the flag is set.
            logout();
            MonopolyScene.pendingOverride = true;
        }
        else
        {
            LoggedLobbyScene.pendingOverride = true;
        }

    }

    public void onGameStarting(Packet packet )
    {
        // The cast throws InvalidCastException if the packet carries any other message type.
        GameStartingCmd gsp = (GameStartingCmd)packet.message;

        Debug.Log("onGameStarting roomID: " + gsp.roomID);
        facebookWaiting = false;

        LoggedLobbyScene.cancelSeekTimer();

        Utils.trace("game starting: roomID: "+gsp.roomID);
        this.roomID = gsp.roomID;
        this.gameType = gsp.gameType;

        // roomID is also kept in the field, which seatIn later sends back to the server.
        Scenes.Load("MonopolyScene", "roomID", gsp.roomID.ToString());
    }

    public void onSeatOut(Packet packet)
    {
        Utils.trace("[INFO] SEAT OUT");
            // Stays true until seatIn clears it; MonopolyScene reads seatOutPending to react.
            this.seatedOut = true;

        MonopolyScene.seatOutPending = true;
    }
    public void onAcceptNewFBGame( Packet packet)
    {
        Utils.trace("[INFO] onAcceptNewFBGame");

        // Queued rather than handled here, so a scene processes it from the shared queue.
        OblalinMonoBehaviour.globalCommandsQueue.Add(packet);
    }

    public void onFBGameAborted(Packet packet)
    {
        Utils.trace("[INFO] onFBGameAborted");

        OblalinMonoBehaviour.globalCommandsQueue.Add(packet);
    }

    public void onAdminMessage( Packet packet )
    {
        Debug.Log("onAdminMessage");
        AdminMessage cmd = (AdminMessage)packet.message;
        // A message arriving while any other scene is active is dropped.
        if( Scenes.currentSceneName == "LoggedLobbyScene")
        {
            LoggedLobbyScene.pendingAdminMessage = cmd.message;
        }
        else if( Scenes.currentSceneName == "MonopolyScene" )
        {
            MonopolyScene.pendingAdminMessage = cmd.message;
        }
    }

    public void onRoomLog( Packet packet )
    {
        RoomLogMessage cmd = (RoomLogMessage)packet.message;

        // Kept so reportProblem can attach the latest server log to a report.
        this.roomLog = cmd.log;
    }

    public void reportProblem( string msg )
    {
        // Any exception while building or sending the report is caught and discarded, so the
        // caller never sees it.
        try
        {
            WWWClient client = new WWWClient( this.currentMonoScene, Config.SUGGEST_URL );
            client.AddData("version", Application.version);
            client.AddData("username", ModelLocator.getInstance().selfPlayerInfo.nickname);
            // Attaches the last 15000 trace characters (the whole log if shorter, through
            // Math.Max) plus device, OS and the stored room log.
            client.AddData("msg", "[OBLALIN UNITY PROBLEM]"+msg +"\n \n VERSION [" + Application.version + "]\n DEVICE [" + SystemInfo.deviceModel + "]\n OS [" + SystemInfo.operatingSystem + "] plrID:" + ModelLocator.getInstance().selfPlayerInfo.id + "\n TRACES:\n"+Utils.traceTexts.Substring(Math.Max(0, Utils.traceTexts.Length - 15000)) + "\n SERVER LOG:\n" + this.roomLog );

            client.Request();
            client.Timeout = 8f;
        }
        catch( Exception ex )
        {

        }
    }

    public void seatIn()
    {
        Utils.trace("[INFO] SEAT IN");
        this.seatedOut = false;

        if (this.connection != null)
        {
            this.connection.SendGame("seat_in", this.roomID);
        }
        else
        {
            Utils.trace("[WARNING] Unable to SeatIn - no connection");
        }
    }

    public void logout(  )
    {
        Utils.trace("[INFO] LOGOUT conn null: "+(connection == null));
        // Cleared even when there is no connection to close.
        facebookWaiting = false;
        if (this.connection == null)
        {
            return;
        }

        this.connection.Disconnect(false, true);
        this.clientDropped = false;
        // Nulling the field makes a second logout return early and makes seatIn log its warning.
        this.connection = null;
    }

    public void endFlurrySession() {
        try {
        } catch( Exception exc ){

        }
    }

    public void logFlurryEvent( string name, object props = null) {
        try {
        } catch (Exception exc) {

        }
    }

    public void logFlurryError(string name, string message = null){
        try {
        } catch (Exception exc) {

        }
    }
}

/// <summary>
/// Profile of the local player. onConnect sends most of these fields in the NewPlayer packet, and
/// reloadCoins and the problem reports use id and nickname.
/// </summary>
public class SelfPlayerInfo
{
    public string password { get; set; }

    public int id = 0;

    public string nickname = string.Empty;

    public int eloPoints { get; set; }

    public string gender { get; set; }

    public string firstName { get; set; }

    public string lastName { get; set; }

    public int credits { get; set; }

    public bool vip { get; set; }

    public string externalID { get; set; }

    public int role { get; set; }

    public string avatar { get; set; }

    public int age { get; set; }

    public bool isGuest { get; set; }
}
