using System;
using System.Diagnostics;
using System.Threading;
using Network.Core.Packets;
using Network.Puzzle.Client.Connection;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// A PhotonNetworkClient to 127.0.0.1:port, pumped through Update() as the game does, for at
    /// most five seconds per wait. Packets must arrive on the thread that pumps.
    /// </summary>
    internal sealed class TestClient : IDisposable
    {
        private readonly PhotonNetworkClient m_client;
        private readonly int m_thread = Environment.CurrentManagedThreadId;
        private Packet m_received;
        private int m_receivedOn;

        public bool Connected { get; private set; }
        public int Disconnects { get; private set; }

        public TestClient(int port)
        {
            m_client = new PhotonNetworkClient("127.0.0.1:" + port);
            m_client.OnConnected += () => Connected = true;
            m_client.OnDisconnected += reason => Disconnects++;
            m_client.OnPacketReceived += packet =>
            {
                m_received = packet;
                m_receivedOn = Environment.CurrentManagedThreadId;
            };
            m_client.Connect();
            Pump(() => Connected || Disconnects > 0);
        }

        /// <summary>
        /// Sends the request and returns the next packet the server sends, which must be a T.
        /// </summary>
        public T Ask<T>(ClientPacket request) where T : Packet
        {
            m_received = null;
            m_client.Send(request);
            Pump(() => m_received != null);
            Assert.Equal(m_thread, m_receivedOn);
            return Assert.IsType<T>(m_received);
        }

        public void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), "Timed out waiting for the server");
                m_client.Update();
                Thread.Sleep(1);
            }
        }

        public void Disconnect()
        {
            m_client.Disconnect();
            m_client.Update();
            Pump(() => Disconnects > 0);
        }

        public void Dispose()
        {
            if (Disconnects == 0)
                Disconnect();
        }
    }
}
