/*
 * Each Connect starts a background thread with its own session number. Run connects, reads lines
 * and turns each into a Packet through Read and ReadMessage, then Post queues its Dispatch.
 * Nothing reaches handlers or callbacks until update runs. Connect and Disconnect both bump
 * session, and a thread whose number no longer matches stops at its next check. The writer is
 * replaced under the same sendLock that Send writes under, so no write overlaps a swap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using SimpleLongJSON;
using FireSocket.Packets;

namespace FireSocket
{
	/// <summary>
	/// TCP client of the game server. A packet is one JSON line {name, message, toRoomID}; a game
	/// packet is named "game" and its message is the inner packet {name, message}. The reading thread
	/// only queues packets and connection events; update() hands them to the registered handlers and
	/// callbacks on the main thread. A dropped or failed connection is tried again after
	/// Config.RECONNECT_TIME milliseconds, as a reconnect once it had been connected.
	/// </summary>
	public class UnitySocketClient
	{
		/// <summary>
		/// All three run from update, on the thread that calls it; the flag says whether a
		/// connection had succeeded before the attempt it reports.
		/// </summary>
		public Action<bool> onConnectCallback;
		public Action<bool> onFailedCallback;
		public Action<bool> onDisconnectCallback;

		public bool isConnected;

		private string host;
		private int port;
		/// <summary>
		/// Volatile so the reading thread sees a bump from Disconnect or Connect at its next
		/// comparison.
		/// </summary>
		private volatile int session;
		/// <summary>
		/// Set true on the first successful connect and never reset, so every later thread waits
		/// RECONNECT_TIME before trying.
		/// </summary>
		private bool wasConnected;
		private TcpClient tcp;
		private StreamWriter writer;
		private Dictionary<string, Action<Packet>> handlers = new Dictionary<string, Action<Packet>>();
		/// <summary>
		/// Actions posted from any thread, guarded by locking the list itself, and run in order by
		/// update.
		/// </summary>
		private List<Action> received = new List<Action>();
		private object sendLock = new object();

		public UnitySocketClient(string host, int port)
		{
			this.host = host;
			this.port = port;
		}

		public void RegisterPacketHandler(string name, Action<Packet> handler)
		{
			// One handler per name: registering again replaces the earlier one.
			handlers[name] = handler;
		}

		public void DeregisterPacketHandler(string name)
		{
			handlers.Remove(name);
		}

		public void Connect()
		{
			// For example, with session at 3 the new thread runs with 4, and a thread still
			// holding 3 leaves its loop at its next check.
			int current = ++session;
			new Thread(() => Run(current)) { IsBackground = true }.Start();
		}

		/// <summary>
		/// reconnect: connect again after Config.RECONNECT_TIME; silent: no onDisconnectCallback.
		/// </summary>
		public void Disconnect(bool reconnect, bool silent)
		{
			// Bumped before closing, so when the closed stream ends the old thread's read, that
			// thread sees a stale number and returns without posting a second disconnect callback.
			session++;
			TcpClient client = tcp;
			tcp = null;
			isConnected = false;
			if (client != null) client.Close();
			// The lambda reads wasConnected when update runs, not now.
			if (!silent) Post(() => { if (onDisconnectCallback != null) onDisconnectCallback(wasConnected); });
			if (reconnect) Connect();
		}

		public void Send(string name, object message, int toRoomID = 0)
		{
			string line = JsonConvert.SerializeObject(new { name = name, message = message, toRoomID = toRoomID });
			lock (sendLock)
			{
				try
				{
					// With no connection (writer still null, or a closed stream), the exception
					// lands in the catch: the line is logged and dropped, not queued.
					writer.WriteLine(line);
					writer.Flush();
				}
				catch (Exception e)
				{
					Utils.trace("[WARNING] UnitySocketClient: not sent " + name + ": " + e.Message);
				}
			}
		}

		public void SendGame(string name, int roomID)
		{
			SendGame(name, null, roomID);
		}

		public void SendGame(string name, object message, int toRoomID = 0)
		{
			// Wraps the command as the message of an outer packet named Commands.GAME; Read
			// unwraps the same shape.
			Send(Commands.GAME, new { name = name, message = message }, toRoomID);
		}

		public void update()
		{
			List<Action> ready;
			lock (received)
			{
				// Copying under the lock and running outside it keeps the reading thread from
				// waiting on handlers; actions posted meanwhile run on the next update.
				ready = new List<Action>(received);
				received.Clear();
			}
			foreach (Action a in ready) a();
		}

		private void Run(int current)
		{
			if (wasConnected) Thread.Sleep(Config.RECONNECT_TIME);
			while (current == session)
			{
				// Captured before this attempt can set wasConnected, so the callbacks report the
				// state before it.
				bool isReconnect = wasConnected;
				TcpClient client = new TcpClient();
				try
				{
					client.Connect(host, port);
				}
				catch (Exception e)
				{
					Utils.trace("[WARNING] UnitySocketClient: connect failed: " + e.Message);
					Post(() => { if (onFailedCallback != null) onFailedCallback(isReconnect); });
					// Retries with no limit while the session number is unchanged.
					Thread.Sleep(Config.RECONNECT_TIME);
					continue;
				}
				// Disconnect ran during the blocking Connect: the fresh connection is closed and
				// the thread ends.
				if (current != session)
				{
					client.Close();
					return;
				}
				lock (sendLock)
				{
					tcp = client;
					writer = new StreamWriter(client.GetStream());
				}
				isConnected = wasConnected = true;
				Post(() => { if (onConnectCallback != null) onConnectCallback(isReconnect); });
				try
				{
					StreamReader reader = new StreamReader(client.GetStream());
					string line;
					// ReadLine returns null when the server closes; a local close usually throws
					// instead, and the empty catch below handles it.
					while ((line = reader.ReadLine()) != null)
					{
						try
						{
							Packet packet = Read(line);
							// packet is declared inside the loop, so each queued lambda keeps its
							// own packet.
							Post(() => Dispatch(packet));
						}
						catch (Exception e)
						{
							Utils.trace("[ERROR] UnitySocketClient: unreadable packet " + line + ": " + e.Message);
						}
					}
				}
				catch (Exception) { }
				// A stale session means Disconnect already cleared the state and posted its
				// callback.
				if (current != session) return;
				client.Close();
				tcp = null;
				isConnected = false;
				Post(() => { if (onDisconnectCallback != null) onDisconnectCallback(isReconnect); });
				Thread.Sleep(Config.RECONNECT_TIME);
			}
		}

		private Packet Read(string line)
		{
			JSONNode node = JSON.Parse(line);
			string name = node["name"].Value;
			int toRoomID = node["toRoomID"].AsInt;
			// For a game packet the inner name, not "game", picks the message type.
			if (name == Commands.GAME)
			{
				JSONNode inner = node["message"];
				string gamename = inner["name"].Value;
				return new GamePacket(name, gamename, ReadMessage(gamename, true, inner["message"]), toRoomID);
			}
			Packet packet = new Packet();
			packet.name = name;
			packet.message = ReadMessage(name, false, node["message"]);
			packet.toRoomID = toRoomID;
			return packet;
		}

		private static Message ReadMessage(string name, bool isGameCmd, JSONNode node)
		{
			Type type;
			// Names missing from the table fall back to the base Message type.
			if (!Commands.OpCodeToPacketType.TryGetValue(name, out type)) type = typeof(Message);
			return (Message)WrapSerializer.DeserializeCommand(name, isGameCmd, type, node);
		}

		private void Dispatch(Packet packet)
		{
			Action<Packet> handler;
			// With no handler the packet is logged and dropped.
			if (handlers.TryGetValue(packet.name, out handler)) handler(packet);
			else Utils.trace("[WARNING] UnitySocketClient: no handler for " + packet.name);
		}

		private void Post(Action action)
		{
			lock (received) received.Add(action);
		}
	}
}
