/*
 * Stands in for a game server when the players are local. It builds the player list for solo,
 * pass-to-player or Bluetooth games. Each outgoing message is then routed to the local
 * CommandHandler, to Bluetooth peers, or to robots through handleCommandToRobot. Robots have
 * negative ids, and the solo human is PLAYER_ID. In Bluetooth mode setBluetoothPlayers must fill
 * the players before startGame. This class does not assign sendManager, so it must be set before
 * any send.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FireSocket.Packets;
using Oblalin.Client;

namespace Oblalin.Server {
  /// <summary>
  /// Single player server is a socket server that pretends to be a client, but actually it just runs the actions in the logic locally.
  /// And it can also act as a client inside a multiplayer game.
  /// 
  /// Online games are playing using the remote server. But when playing with friends mode the local server is used.
  /// </summary>
  public class SinglePlayerServer {

    /// <summary>
    /// In pass-to-player mode humans get PLAYER_ID plus their seat, 9, 10, 11 and so on. Robot ids
    /// are negative, so the two ranges do not overlap.
    /// </summary>
    public static int PLAYER_ID = 9;
    public static string soloPlayerName =
      Texts.inst.get("Player", null);
    /// <summary>
    /// Robot i in solo mode reads robotLevels[i - 1]; all five entries start at 0.
    /// </summary>
    public static int[] robotLevels = new int[5];
    /// <summary>
    /// Indexed by seat in pass-to-player mode, so that mode supports at most six players.
    /// </summary>
    public static String[] playerNames = {
      Texts.inst.get("Player", null) + " 1",
      Texts.inst.get("Player", null) + " 2",
      Texts.inst.get("Player", null) + " 3",
      Texts.inst.get("Player", null) + " 4",
      Texts.inst.get("Player", null) + " 5",
      Texts.inst.get("Player", null) + " 6"
    };

    /// <summary>
    /// Card ids of the community chest and chance decks, in their unshuffled order.
    /// </summary>
    public class Text {
      public static readonly string[] BASE_COMMUNITY_CARDS = {
        "commchest_gotojail", "commchest_fee25", "commchest_bankerr200", "commchest_inherit100",
        "commchest_payment100", "commchest_taxreturn20", "commchest_lifeins100", "commchest_doctorfee50",
        "commchest_hospital100", "commchest_school50", "commchest_gotostart200", "commchest_bdby10",
        "commchest_stocks50", "commchest_beautiful10", "commchest_strrep40x115"
      };
      public static readonly string[] BASE_CHANCE_CARDS = {
        "chance_jailbreak", "chance_speedticket15", "chance_gotofirstunowned", "chance_gotonextstation",
        "chance_mortage50", "chance_gotored2", "chance_gotojail", "chance_gotopink3", "chance_gotostart",
        "chance_gototrain1", "chance_devident50", "chance_gotoback3", "chance_payeach50", "chance_gotogreen3",
        "chance_propertyrep25x100", "chance_tornado", "chance_immunity", "chance_olympic"
      };
    }

    protected CommandHandler sendManager;

    /// <summary>
    /// In Bluetooth mode the constructor leaves this full of null entries, and setBluetoothPlayers
    /// replaces it.
    /// </summary>
    protected ServerPlayer[] players = new ServerPlayer[] { };

    protected bool isPassToPlayer, isBluetooth;
    protected int numRobots;
    protected PlrData customDataTemplate;

    /// <summary>
    /// passToPlayer calls this for non-negative ids, so it must be set before a human is passed
    /// control.
    /// </summary>
    public Action<int> passClientHandler;

    /// <summary>
    /// This is the solo human, or players[0] after setBluetoothPlayers. In pass-to-player mode it
    /// is null until passToPlayer runs.
    /// </summary>
    public ServerPlayer self;

    ModelLocator model = ModelLocator.getInstance();

    public SinglePlayerServer(bool isPassToPlayer, bool isBluetooth,
      int numPlayers, int numRobots, PlrData customData) {

      this.isPassToPlayer = isPassToPlayer;
      this.isBluetooth = isBluetooth;
      this.numRobots = numRobots;
      this.customDataTemplate = customData;

      Utils.trace("[INFO] SinglePlayerServer isPassToPlayer: " +
        isPassToPlayer + " isBluetooth: " +
        isBluetooth + " numPlayers: " + numPlayers +
        " numRobots: " + numRobots);

      players = new ServerPlayer[numPlayers];

      if (!isBluetooth) {

        for (int i = 0; i < numPlayers; i++) {
          // Solo: seat 0 gets 9 and seat i gets -i, so 9, -1, -2. Pass-to-player: seats get 9, 10,
          // 11 and so on.
          int id = (!isPassToPlayer) ? (i.Equals(0)) ? PLAYER_ID : -i : PLAYER_ID + i;
          // With 4 players and 2 robots, seats above 4 - 2 - 1 = 1 become robots, so seats 2 and 3
          // turn from 11 and 12 into -11 and -12.
          if (isPassToPlayer && numRobots > 0 && i > numPlayers - numRobots - 1) {
            id *= -1; // fake bots
          }
          String name = (!isPassToPlayer) ? (i > 0) ? Texts.inst.get("Robot", null) + " " + i : soloPlayerName : playerNames[i];

          ServerPlayer p = new ServerPlayer(id, name, string.Empty,
                   "male", false, "0", Config.OS,
                   new Extras(), 1, customData.clone());

          players[i] = p;

          // Solo robot at seat 1 takes robotLevels[0]. Level 2 is used when the array is missing
          // or too short.
          if (i > 0 && !isPassToPlayer && !isBluetooth) {
            int rl = (robotLevels == null ||
                      (i - 1) < 0 ||
                      robotLevels.Length <= (i - 1)) ? 2 : robotLevels[i - 1];
            p.customData.robotLevel = rl;
          }

          // Robots in pass-to-player mode always play at level 2, since robotLevels is not
          // consulted.
          if (isPassToPlayer && numRobots > 0 && id < 0) {
            p.customData.robotLevel = 2;
          }
        }

        this.self = (!isPassToPlayer) ? players[0] : null;
      }
    }

    // need it only in bluetooth mode.
    public void setBluetoothPlayers(
        Dictionary<int, BTDevice> devices) {
      // Devices fill the first seats in dictionary order, then robots follow with ids -1, -2 and
      // so on. The first device ends up as self.
      players = new ServerPlayer[devices.Count + this.numRobots];
      int i = 0;
      foreach (int id in devices.Keys) {
        BTDevice dev = devices[id];
        string name = dev.name;

        ServerPlayer p = new ServerPlayer(id, name, string.Empty,
         "male", false, "0", Config.OS,
         new Extras(), 1, customDataTemplate.clone());

        // Seat 0 keeps empty pawn and dice values even if its device has them.
        if (i > 0 && dev.pawnID != string.Empty) {
          p.extras.pawn = dev.pawnID;
        }

        if (i > 0 && dev.diceID != string.Empty) {
          p.extras.dice = dev.diceID;
        }

        players[i++] = p;
      }

      for (int ii = 1; ii <= numRobots; ii++) {
        int id = ii * -1;
        string name = Texts.inst.get("Robot", null) + " " + ii;
        ServerPlayer p = new ServerPlayer(id, name, string.Empty,
        "male", false, "0", Config.OS,
        new Extras(), 1, customDataTemplate.clone());
        players[i++] = p;
        p.customData.robotLevel = 2;
      }

      this.self = players[0];
    }

    /// <summary>
    /// Assigns by seat; an empty list changes nothing, and surplus pawns or players are ignored.
    /// </summary>
    public void setPlayerPawns(List<string> pawns) {
      if (pawns.Count == 0) return;

      int num = Mathf.Min(pawns.Count, players.Length);
      for (int i = 0; i < num; i++) {
        players[i].extras.pawn = pawns[i];
      }
    }

    /// <summary>
    /// The local handler always gets players_info, and Bluetooth peers get it too in that mode;
    /// robots do not get it through handleCommandToRobot.
    /// </summary>
    public virtual void startGame() {
      PlayerInfo[] arr = new PlayerInfo[players.Length];
      for (int i = 0; i < players.Length; i++) {
        arr[i] = players[i].toPlayerInfo();
      }
      PlayersInfoCmd resp = new PlayersInfoCmd(arr, model.gameType);

      sendManager.handleAsyncCommand("players_info", resp);

      if (isBluetooth) {
        model.bluetoothManager.sendToParticipants("players_info", resp);
      }
    }

    /// <summary>
    /// When clone is true, the handlers receive a copy made by Utils.CloneServerMessage. A null
    /// result is only logged, and sending goes on.
    /// </summary>
    public void sendToParticipants(string name,
      Message data, bool clone = false) {

      Message actual = ((!clone) ? data :
        Utils.CloneServerMessage<Message>(
          data, name))
          as Message;

      if (actual == null) {
        Utils.trace("[ERROR] #sendToParticipants got null data. Cmd: " +
                               name + " | " + data + " | " + clone);
      }

      sendManager.handleAsyncCommand(name, actual);

      // In Bluetooth mode the local handler, every peer and every negative-id robot receive the
      // message.
      if (isBluetooth) {
        model.bluetoothManager.sendToParticipants(name, actual);
        if (numRobots > 0) {
          for (int i = 0; i < players.Length; i++) {
            if (players[i].id < 0) {
              handleCommandToRobot(players[i].id, name, actual);
            }
          }
        }
      } else {

        // if we didn't set robots then the game might end.
        if (isPassToPlayer && numRobots == 0) return;

        // Outside Bluetooth, each negative-id player is handed the message after the local handler
        // gets it.
        for (int i = 0; i < players.Length; i++) {
          if (players[i].id < 0) {
            handleCommandToRobot(players[i].id, name, actual);
          }
        }
      }
    }

    /// <summary>
    /// Returns robots in seat order, picked out by their negative ids.
    /// </summary>
    public ServerPlayer[] getRobotParticipants() {
      List<ServerPlayer> list = new List<ServerPlayer>();
      for (int i = 0; i < players.Length; i++) {
        if (players[i].id < 0) { // is Robot
          list.Add(players[i]);
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Delivers to everyone except clientID, the sender.
    /// </summary>
    public void sendToOtherParticipants(string name,
      int clientID, Message data, bool clone = false) {

      Message actual = ((!clone) ? data :
        Utils.CloneServerMessage<Message>(
            data, name))
        as Message;

      // A Bluetooth peer sent this, so the local handler gets it as well. Robots are told only
      // when the sender id is positive, so a robot's own message is not echoed to robots.
      if (isBluetooth && clientID != PLAYER_ID) {
        sendManager.handleAsyncCommand(name, actual); // local
        model.bluetoothManager.sendToOtherParticipants(clientID, name, actual);
        if (numRobots > 0 && clientID > 0) {
          for (int i = 0; i < players.Length; i++) {
            if (players[i].id < 0) {
              handleCommandToRobot(players[i].id, name, actual);
            }
          }
        }
      } else if (isBluetooth && clientID == PLAYER_ID) {
        model.bluetoothManager.sendToOtherParticipants(clientID, name, actual);
        if (numRobots > 0 && clientID > 0) {
          for (int i = 0; i < players.Length; i++) {
            if (players[i].id < 0) {
              handleCommandToRobot(players[i].id, name, actual);
            }
          }
        }
      } else {

        if (isPassToPlayer && numRobots == 0) return;

        // The local handler is skipped when the sender is the current self, and robots skip the
        // sender's own id.
        if (clientID != self.id) {
          sendManager.handleAsyncCommand(name, actual);
        }
        for (int i = 0; i < players.Length; i++) {
          if (clientID != players[i].id && players[i].id < 0) {
            handleCommandToRobot(players[i].id, name, actual);
          }
        }
      }
    }

    /// <summary>
    /// Routes to one recipient. In Bluetooth mode -1 goes to the robot, 9 to the local handler, and
    /// any other id to that peer. Outside Bluetooth, negative ids go to robots and all others to
    /// the local handler, except in pass-to-player without robots, where everything goes local.
    /// </summary>
    public void sendTo(
      int clientID, string name, Message data, bool clone = false) {

      Message actual = ((!clone) ? data :
        Utils.CloneServerMessage<Message>(
            data, name))
        as Message;

      Debug.Log("send to " + clientID + " " + name +
        " isBluetooth:" + isBluetooth + " isPassToPlayer:" + isPassToPlayer);

      if (isBluetooth && clientID < 0) {
        handleCommandToRobot(clientID, name, actual);
      } else if (isBluetooth && clientID == PLAYER_ID) {
        sendManager.handleAsyncCommand(name, actual);
      } else if (isBluetooth && clientID != PLAYER_ID) {
        model.bluetoothManager.sendTo(clientID, name, actual);
      } else if (isPassToPlayer && numRobots > 0) {
        if (clientID < 0) {
          handleCommandToRobot(clientID, name, actual);
        } else {
          sendManager.handleAsyncCommand(name, actual);
        }
      } else if (isPassToPlayer) {
        sendManager.handleAsyncCommand(name, actual);
      } else {
        if (clientID < 0) {
          handleCommandToRobot(clientID, name, actual);
        } else {
          sendManager.handleAsyncCommand(name, actual);
        }
      }
    }

    /// <summary>
    /// Does nothing unless a subclass overrides it, so robots get no messages otherwise.
    /// </summary>
    protected virtual void handleCommandToRobot(
      int id, string name, Message data) {
    }

    // called after we completed the send start game if isBluetooth.
    public void passToPlayer(int playerID) {
      // self is updated even for robots. Negative ids then return without calling
      // passClientHandler.
      self = _getPlayerByID(playerID);

      if (playerID < 0) {
        return;
      }
      passClientHandler(playerID);
    }

    /// <summary>
    /// Linear search returning the first player with that id, or null when none matches.
    /// </summary>
    protected ServerPlayer _getPlayerByID(int pid) {
      foreach (ServerPlayer sp in players) {
        if (sp.id == pid) {
          return sp;
        }
      }
      return null;
    }

    /// <summary>
    /// Writes each message to both the Unity console and Utils.trace with the same prefix.
    /// </summary>
    protected void log(string str) {
      Debug.Log("[SERVER] " + str);
      Utils.trace("[SERVER] " + str);
    }
  }
}
