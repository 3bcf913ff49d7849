// Stand-in for the game's socket server (Config.BGO_HOST:Config.GAME_PORT) on 127.0.0.1. It answers the
// lobby's packets: players, quick match (two seekers make a room), created rooms, Facebook/Steam friends
// tables and invitations, ready (players_info and start once all of a room are ready), chat relay,
// watchers, seat_in and the room log. The game's rules are not played here: the game's server is not
// rebuilt, so no turn, roll or money packet is answered. A packet is one JSON line {name, message,
// toRoomID}; a game packet is {name:"game", message:{name, message}, toRoomID}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class GameServer
	{
		class Conn
		{
			public TcpClient tcp;
			public StreamWriter writer;
			public JObject player = new JObject();
			public JToken extras;
			public int id { get { return (int?)player["id"] ?? 0; } }
		}

		class Room
		{
			public int id, creator;
			public string gameType = "regular";
			public JToken custom = new JObject();
			public bool started;
			public List<int> players = new List<int>();
			public HashSet<int> ready = new HashSet<int>(), accepted = new HashSet<int>();
			public List<Conn> watchers = new List<Conn>();
			public JObject playersInfo, start;
			public List<string> log = new List<string>();
		}

		private static readonly string[] COLORS = { "blue", "pink", "green", "yellow", "orange", "grey" };
		private TcpListener listener;
		private TextWriter log;
		private List<Conn> conns = new List<Conn>();
		private List<Conn> seekers = new List<Conn>();
		private Dictionary<int, Room> rooms = new Dictionary<int, Room>();
		private int lastRoomID;

		public GameServer(int port, TextWriter log)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			this.log = log;
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Start()
		{
			listener.Start();
			new Thread(() => { while (true) { TcpClient tcp; try { tcp = listener.AcceptTcpClient(); } catch (Exception) { return; } new Thread(() => Serve(tcp)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
		}

		/// <summary>Closes the port and every connection.</summary>
		public void Stop()
		{
			listener.Stop();
			lock (this) foreach (Conn c in conns.ToList()) c.tcp.Close();
		}

		private void Serve(TcpClient tcp)
		{
			Conn c = new Conn { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) };
			lock (this) conns.Add(c);
			try
			{
				StreamReader reader = new StreamReader(tcp.GetStream());
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (this)
					{
						log.WriteLine("[game] " + line);
						try
						{
							JObject p = JObject.Parse(line);
							Handle(c, (string)p["name"], p["message"], (int?)p["toRoomID"] ?? 0);
						}
						catch (Exception e) { log.WriteLine("[game] not handled: " + e.Message); }
					}
				}
			}
			catch (Exception) { }
			lock (this)
			{
				conns.Remove(c);
				seekers.Remove(c);
			}
			tcp.Close();
		}

		private void Handle(Conn c, string name, JToken m, int toRoomID)
		{
			Room r;
			switch (name)
			{
				case "new player":
				case "reconnect player":
					foreach (Conn old in conns.Where(x => x != c && x.id == (int)m["id"]).ToList())
					{
						Send(old, "overriden", new JObject());
						old.tcp.Close();
					}
					c.player = (JObject)m;
					break;
				case "find room":
					if (!seekers.Contains(c)) seekers.Add(c);
					if (seekers.Count < 2) break;
					r = NewRoom(null);
					r.players.AddRange(seekers.Take(2).Select(x => x.id));
					seekers.RemoveRange(0, 2);
					GameStarting(r);
					break;
				case "dont find room":
					seekers.Remove(c);
					break;
				case "new table":
					r = NewRoom(m);
					r.players.Add(c.id);
					Send(c, "new table response", new JObject { { "roomID", r.id }, { "isStarting", false }, { "errorCode", 0 } });
					break;
				case "get facebook online":
					Send(c, "facebook_online_friends", new JObject { { "friends", new JArray(m["ids"].Select(id => new JObject { { "id", id }, { "online", Status(id.ToString()) } })) } });
					break;
				case "new fb table":
					r = NewRoom(m);
					r.creator = c.id;
					r.players.Add(c.id);
					foreach (Conn friend in m["participants"].Select(x => ByExternalID(x["id"].ToString())).Where(x => x != null))
					{
						r.players.Add(friend.id);
						Send(friend, "accept_new_fb_game", new JObject { { "creatorID", c.id.ToString() }, { "creatorNickname", c.player["nickname"] } });
					}
					if (r.players.Count == 1) Abort(r, null);
					break;
				case "fb game response":
					r = rooms.Values.FirstOrDefault(x => !x.started && x.creator.ToString() == m["creatorID"].ToString() && x.players.Contains(c.id));
					if (r == null) break;
					if (!(bool)m["accept"]) Abort(r, c);
					else if (r.accepted.Add(c.id) && r.accepted.Count == r.players.Count - 1) GameStarting(r);
					break;
				case "ready":
					if (!rooms.TryGetValue((int)m["roomID"], out r) || !r.players.Contains(c.id)) break;
					c.extras = m["extras"];
					r.ready.Add(c.id);
					if (r.ready.Count == r.players.Count) SeatPlayers(r);
					break;
				case "add_watcher":
					rooms.TryGetValue((int)m["roomID"], out r);
					Send(c, "watch_response", new JObject { { "errorCode", r == null ? 17 : r.start == null ? 18 : 0 } });
					if (r == null || r.start == null) break;
					r.watchers.Add(c);
					Send(c, "game", new JObject { { "name", "players_info" }, { "message", r.playersInfo } }, r.id);
					Send(c, "game", new JObject { { "name", "start" }, { "message", r.start } }, r.id);
					break;
				case "game":
					if (!rooms.TryGetValue(toRoomID, out r)) r = rooms.Values.LastOrDefault(x => x.players.Contains(c.id));
					if (r == null) break;
					string command = (string)m["name"];
					r.log.Add(c.player["nickname"] + ": " + command + " " + m["message"].ToString(Formatting.None));
					if (command == "room_message") SendGame(r, "chat room msg", new JObject { { "sender", c.id }, { "message", m["message"]["message"] } });
					else if (command == "seat_in") SendGame(r, "user_joined", new JObject { { "playerID", c.id } });
					else if (command == "get_log") Send(c, "room_log", new JObject { { "log", string.Join("\n", r.log) } });
					break;
			}
		}

		private Room NewRoom(JToken table)
		{
			Room r = new Room { id = ++lastRoomID };
			if (table != null)
			{
				r.gameType = (string)table["gameType"] ?? r.gameType;
				r.custom = table["customData"] ?? r.custom;
			}
			rooms[r.id] = r;
			return r;
		}

		private void GameStarting(Room r)
		{
			r.started = true;
			foreach (int id in r.players) Send(ById(id), "game starting", new JObject { { "roomID", r.id }, { "gameType", r.gameType } });
		}

		private void Abort(Room r, Conn by)
		{
			rooms.Remove(r.id);
			JObject aborted = new JObject { { "abandonerID", by == null ? "0" : by.id.ToString() }, { "abandonerNickname", by == null ? "" : by.player["nickname"] } };
			foreach (int id in r.players) Send(ById(id), "fb_game_aborted", aborted);
		}

		/// <summary>Seats the room's players: players_info, then start with places and colors, both kept for watchers.</summary>
		private void SeatPlayers(Room r)
		{
			JArray infos = new JArray(r.players.Select(ById).Where(x => x != null).Select(x => new JObject {
				{ "id", x.id }, { "nickname", x.player["nickname"] }, { "avatar", x.player["avatar"] }, { "gender", x.player["gender"] },
				{ "vip", x.player["vip"] }, { "externalID", x.player["externalID"] }, { "client", x.player["os"] }, { "extras", x.extras },
				{ "rank", x.player["eloPoints"] }, { "language", x.player["lang"] } }));
			SendGame(r, "players_info", r.playersInfo = new JObject { { "playersInfo", infos }, { "gameType", r.gameType } });
			SendGame(r, "start", r.start = new JObject {
				{ "timeToThink", 0 }, { "places", new JArray(r.players.AsEnumerable().Reverse()) }, { "startMoney", (int?)r.custom["startMoney"] ?? 2000 },
				{ "pawns", new JArray() }, { "playerColors", new JArray(r.players.Select((id, i) => new JObject { { "playerID", id }, { "colorID", COLORS[i % COLORS.Length] } })) },
				{ "speedMoveAfter", 0 }, { "isFastGame", (bool?)r.custom["fastGame"] ?? false }, { "speedDice", (bool?)r.custom["speedDice"] ?? false } });
		}

		private int Status(string externalID)
		{
			Conn c = ByExternalID(externalID);
			if (c == null) return 0;
			return rooms.Values.Any(x => x.started && x.players.Contains(c.id)) ? 1 : 2;
		}

		private Conn ById(int id)
		{
			return conns.LastOrDefault(x => x.id == id);
		}

		private Conn ByExternalID(string externalID)
		{
			return conns.LastOrDefault(x => (string)x.player["externalID"] == externalID);
		}

		private void SendGame(Room r, string name, JObject message)
		{
			JObject inner = new JObject { { "name", name }, { "message", message } };
			r.log.Add(name + " " + message.ToString(Formatting.None));
			foreach (Conn c in r.players.Select(ById).Concat(r.watchers)) Send(c, "game", inner, r.id);
		}

		private void Send(Conn c, string name, JObject message, int toRoomID = 0)
		{
			if (c == null) return;
			try
			{
				c.writer.WriteLine(new JObject { { "name", name }, { "message", message }, { "toRoomID", toRoomID } }.ToString(Formatting.None));
				c.writer.Flush();
			}
			catch (Exception e) { log.WriteLine("[game] not sent " + name + ": " + e.Message); }
		}
	}
}
