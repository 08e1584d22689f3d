// Part of the server stand-in: the project's NetworkServer over a TcpListener on 127.0.0.1, one
// reading thread per client, frames as in the Photon stand-in's Framing. Events, handlers and
// storage all run under one lock, so one request is answered at a time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core.Utility;
using ExitGames.Client.Photon;
using Network.Core.Connection;

namespace PuzzleServer
{
    public class Server : NetworkServer
    {
        private static int s_lastConnectionId;
        private static readonly ConcurrentDictionary<int, Server> s_owners = new ConcurrentDictionary<int, Server>();

        private readonly TcpListener m_listener;
        private readonly Dictionary<int, TcpClient> m_connections = new Dictionary<int, TcpClient>();
        private readonly object m_lock = new object();

        public override event Action OnShutDown;
        public override event Action<ClientInfo> OnClientConnected;
        public override event Action<ClientInfo> OnClientDisconnected;
        public override event Action<ClientInfo, byte[]> OnDataReceived;

        public Storage Storage { get; private set; }

        public int Port
        {
            get { return ((IPEndPoint) m_listener.LocalEndpoint).Port; }
        }

        public override string ApplicationName
        {
            get { return "PuzzleServer"; }
        }

        public override string ApplicationPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public Server(int port) : base(false)
        {
            Storage = new Storage();
            m_listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The server a client is connected to (connection ids are unique in the process).
        /// </summary>
        public static Server Of(ClientInfo client)
        {
            return s_owners[client.ConnectionId];
        }

        public override void Start()
        {
            base.Start();
            m_listener.Start();
            new Thread(AcceptLoop) {IsBackground = true}.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_lock)
            {
                foreach (var connection in m_connections.Values)
                    connection.Close();
            }
            OnShutDown.SafeInvoke();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var connection = m_listener.AcceptTcpClient();
                    var endPoint = (IPEndPoint) connection.Client.RemoteEndPoint;
                    var client = new ClientInfo
                    {
                        ConnectionId = Interlocked.Increment(ref s_lastConnectionId),
                        RemoteIp = endPoint.Address.ToString(),
                        RemotePort = endPoint.Port
                    };
                    lock (m_lock)
                    {
                        s_owners[client.ConnectionId] = this;
                        m_connections[client.ConnectionId] = connection;
                        OnClientConnected.SafeInvoke(client);
                    }
                    new Thread(() => ReadLoop(client, connection)) {IsBackground = true}.Start();
                }
            }
            catch (SocketException)
            {
                // Stop() closed the listener.
            }
        }

        private void ReadLoop(ClientInfo client, TcpClient connection)
        {
            try
            {
                var stream = connection.GetStream();
                byte kind, code;
                byte[] payload;
                while (Framing.Read(stream, out kind, out code, out payload))
                {
                    if (kind == Framing.Operation && code == 0)
                    {
                        lock (m_lock)
                            OnDataReceived.SafeInvoke(client, payload);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The link broke or Stop() closed it.
            }
            lock (m_lock)
            {
                connection.Close();
                m_connections.Remove(client.ConnectionId);
                s_owners.TryRemove(client.ConnectionId, out _);
                OnClientDisconnected.SafeInvoke(client);
            }
        }

        protected override void Send(ClientInfo client, byte[] data)
        {
            lock (m_lock)
            {
                TcpClient connection;
                if (m_connections.TryGetValue(client.ConnectionId, out connection))
                    Framing.Write(connection.GetStream(), Framing.Response, 0, data);
            }
        }
    }
}
