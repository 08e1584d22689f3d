/*
 * Client side of the packet transport: a derived class supplies the byte connection and its
 * events, while this base turns received bytes into packets and outgoing packets into bytes.
 * Connect hooks the decoding handler onto the derived OnDataReceived event and Disconnect unhooks
 * it, so an override that skips the base leaves incoming data undecoded. Received data is
 * unzipped, parsed from JSON, dispatched to registered handlers and then announced; Send
 * serializes, zips and hands bytes to the abstract Send.
 */
using System;
using Core.Utility;
using Network.Core.Logger;
using Network.Core.Packets;

namespace Network.Core.Connection
{
    public abstract class NetworkClient
    {
        public event Action<Packet> OnPacketReceived;

        protected string m_server = "";

        protected NetworkClient(string server)
        {
            m_server = server;
        }

        public abstract event Action OnConnected;
        public abstract event Action<string> OnDisconnected;
        protected abstract event Action<byte[]> OnDataReceived;

        public virtual void Connect()
        {
            OnDataReceived += OnDataReceivedHandler;
        }

        public virtual void Update()
        {

        }

        public virtual void Disconnect()
        {
            OnDataReceived -= OnDataReceivedHandler;
        }

        /// <summary>
        /// Only server-type packets are acted on: each first runs its registered handlers with
        /// ClientInfo.Server as sender, then raises OnPacketReceived; a client-type packet is
        /// logged as a warning and dropped.
        /// </summary>
        private void OnDataReceivedHandler(byte[] byteData)
        {
            string json = ZipUtility.Unzip(byteData);
            var packet = Packet.FromJson(json);

            if (packet == null)
            {
                NetworkLogger.LogError("Received data from server can't be converted to Packet");
                return;
            }

            switch (packet.PacketType)
            {
                case PacketType.Client:
                    NetworkLogger.LogWarning("Client receive request packet.");
                    break;
                case PacketType.Server:
                    NetworkLogger.Log($"Packet received: {packet.GetType().FullName}\n{json}");
                    packet.Handle(ClientInfo.Server);
                    ActionUtility.SafeInvoke(OnPacketReceived, packet);
                    break;
            }
        }

        public void Send(Packet packet)
        {
            string json = packet.ToJson();
            NetworkLogger.Log($"Send packet '{packet.GetType().Name}' to server\n{json}");
            Send(ZipUtility.Zip(json));

        }

        protected abstract void Send(byte[] packet);
    }
}
