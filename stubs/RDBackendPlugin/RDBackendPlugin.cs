// Stand-in for the Bluetooth plugin (RDBackendPlugin): there is no Bluetooth radio here, so the link
// carries the same bytes between a host and its joiners over TCP on this machine (127.0.0.1). The host
// listens on BluetoothLink.Port (environment variable BLUETOOTH_LINK_PORT, default 47474; with 0 the
// OS picks a free port and Port then holds it) and joiners on this machine connect to that port.
// Each message is sent as a 4-byte big-endian length and its bytes; Receive is polled for events.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RDBackendPlugin.Commands;

namespace RDBackendPlugin.Commands
{
    public enum LinkEvent { Nothing, Connected, Data, Disconnected }
}

namespace RDBackendPlugin
{
    public class BluetoothLink
    {
        public static int Port = ReadPort();

        private readonly ConcurrentQueue<Tuple<LinkEvent, int, byte[]>> events = new ConcurrentQueue<Tuple<LinkEvent, int, byte[]>>();
        private readonly Dictionary<int, TcpClient> connections = new Dictionary<int, TcpClient>();
        private TcpListener listener;
        private int nextConnectionID = 1;
        private volatile bool closed;

        // One link per game; the uuid names the service on a real device and is not needed here.
        public BluetoothLink(string uuid)
        {
        }

        private static int ReadPort()
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("BLUETOOTH_LINK_PORT"), out port) ? port : 47474;
        }

        /// <summary>Starts accepting joiners; throws SocketException when the port is taken.</summary>
        public void StartHost()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>Connects to the host; returns the host's connection id, or -1 when no host answers.</summary>
        public int Connect()
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, Port);
            }
            catch (SocketException)
            {
                client.Close();
                return -1;
            }
            return Add(client);
        }

        public bool Send(int connectionID, byte[] data)
        {
            TcpClient client;
            lock (connections)
            {
                if (!connections.TryGetValue(connectionID, out client)) return false;
            }
            byte[] frame = new byte[4 + data.Length];
            frame[0] = (byte)(data.Length >> 24);
            frame[1] = (byte)(data.Length >> 16);
            frame[2] = (byte)(data.Length >> 8);
            frame[3] = (byte)data.Length;
            Buffer.BlockCopy(data, 0, frame, 4, data.Length);
            try
            {
                lock (client)
                {
                    client.GetStream().Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>Takes the next event; LinkEvent.Nothing when none is waiting.</summary>
        public LinkEvent Receive(out int connectionID, out byte[] data)
        {
            Tuple<LinkEvent, int, byte[]> e;
            if (!events.TryDequeue(out e))
            {
                connectionID = 0;
                data = null;
                return LinkEvent.Nothing;
            }
            connectionID = e.Item2;
            data = e.Item3;
            return e.Item1;
        }

        public void Disconnect(int connectionID)
        {
            TcpClient client;
            lock (connections)
            {
                if (!connections.TryGetValue(connectionID, out client)) return;
                connections.Remove(connectionID);
            }
            client.Close();
        }

        public void Close()
        {
            closed = true;
            if (listener != null) listener.Stop();
            List<TcpClient> all;
            lock (connections)
            {
                all = new List<TcpClient>(connections.Values);
                connections.Clear();
            }
            foreach (TcpClient client in all) client.Close();
        }

        private void AcceptLoop()
        {
            try
            {
                while (!closed) Add(listener.AcceptTcpClient());
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        private int Add(TcpClient client)
        {
            int id;
            lock (connections)
            {
                id = nextConnectionID++;
                connections[id] = client;
            }
            events.Enqueue(Tuple.Create(LinkEvent.Connected, id, (byte[])null));
            new Thread(() => ReadLoop(id, client)) { IsBackground = true }.Start();
            return id;
        }

        private void ReadLoop(int id, TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] length = new byte[4];
                while (ReadFully(stream, length))
                {
                    byte[] data = new byte[(length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3]];
                    if (!ReadFully(stream, data)) break;
                    events.Enqueue(Tuple.Create(LinkEvent.Data, id, data));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }

            bool lost;
            lock (connections)
            {
                lost = connections.Remove(id);
            }
            client.Close();
            if (lost && !closed) events.Enqueue(Tuple.Create(LinkEvent.Disconnected, id, (byte[])null));
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }
    }
}
