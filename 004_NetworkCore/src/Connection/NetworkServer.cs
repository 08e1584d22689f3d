/*
 * Server side of the packet transport: a derived class supplies the byte transport, the connection
 * events and the application name and path, while this base tracks connected clients and converts
 * between packets and zipped JSON. Start must run before traffic arrives, because it hooks the
 * connect, disconnect and data handlers onto the derived events. Received client-type packets run
 * their handlers and are then announced through OnPacketReceived, and Send reverses the path for a
 * single client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Core.Utility;
using Network.Core.Logger;
using Network.Core.Packets;

namespace Network.Core.Connection
{
    public abstract class NetworkServer
    {
        public event Action<ClientInfo, Packet> OnPacketReceived;

        public List<ClientInfo> Clients { get; private set; }

        public abstract event Action OnShutDown;
        public abstract event Action<ClientInfo> OnClientConnected;
        public abstract event Action<ClientInfo> OnClientDisconnected;
    
        public abstract event Action<ClientInfo, byte[]> OnDataReceived;
        /// <summary>
        /// When true, each client packet's handlers run on a new, unjoined thread, so
        /// OnPacketReceived can fire before or while those handlers run.
        /// </summary>
        private bool m_workAsync = false;

        /// <summary>
        /// Linear search by ConnectionId; on a miss it logs an error and returns ClientInfo.Unknown
        /// instead of throwing, so a miss shows only through that value.
        /// </summary>
        public ClientInfo this[int connectionId]
        {
            get
            {
                var index = Clients.FindIndex(c => c.ConnectionId == connectionId);
                if (index != -1)
                    return Clients[index];

                NetworkLogger.LogError($"Client with id '{connectionId}' not found");
                return ClientInfo.Unknown;
            }
        }

        public abstract string ApplicationName { get; }

        public abstract string ApplicationPath { get; }

        protected NetworkServer(bool workAsync)
        {
            Clients = new List<ClientInfo>();
            m_workAsync = workAsync;
        }

        public virtual void Start()
        {
            OnClientConnected += OnClientConnectedHandler;
            OnClientDisconnected += OnClientDisconnectedHandler;
            OnDataReceived += OnDataReceivedHandler;
        }

        public void Send(ClientInfo client, Packet packet)
        {
            string json = packet.ToJson();
            NetworkLogger.Log($"Send packet '{packet.GetType().Name}' to '{client}'\n{json}");
            Send(client, ZipUtility.Zip(json));
        }

        private void OnDataReceivedHandler(ClientInfo client, byte[] byteData)
        {
            string json = ZipUtility.Unzip(byteData);
            var packet = Packet.FromJson(json);

            if (packet == null)
            {
                NetworkLogger.LogError(
                    $"Received data from client '{client.ConnectionId}' can't be converted to Packet");
                return;
            }

            switch (packet.PacketType)
            {
                case PacketType.Client:
                    NetworkLogger.Log($"Packet received: {packet.GetType().FullName}\n{json}");
                    if (m_workAsync)
                    {
                        var thread = new Thread(() => packet.Handle(client));
                        thread.Start();
                    }
                    else
                        packet.Handle(client);
                    // Raised on the receiving thread right after dispatch; in synchronous mode
                    // every handler has already finished by this point.
                    ActionUtility.SafeInvoke(OnPacketReceived, client, packet);
                    break;
                case PacketType.Server:
                    NetworkLogger.LogWarning($"Server receive client packet '{packet.PacketType}'.");
                    break;
            }
        }


        private void OnClientConnectedHandler(ClientInfo client)
        {
            // Membership uses List.Contains, so ClientInfo's equality decides what counts as a
            // duplicate; a repeated connect is logged and ignored.
            if (Clients.Contains(client))
            {
                NetworkLogger.LogError($"Player with id='{client.ConnectionId}' already exist.");
                return;
            }

            NetworkLogger.Log($"Player with id={client.ConnectionId} connected");
            Clients.Add(client);
        }

        private void OnClientDisconnectedHandler(ClientInfo client)
        {
            // A disconnect for a client not in the list is logged and otherwise ignored.
            if (!Clients.Contains(client))
            {
                NetworkLogger.LogError($"player with id='{client.ConnectionId}' not found.");
                return;
            }

            NetworkLogger.Log($"Player with id={client.ConnectionId} disconnected");
            Clients.Remove(client);
        }

        protected abstract void Send(ClientInfo client, byte[] data);
    }
}
