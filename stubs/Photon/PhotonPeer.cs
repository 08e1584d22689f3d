// Stand-in for ExitGames.Client.Photon.PhotonPeer (Photon client library): a client link over TCP
// to a server on this machine, carrying byte packets in the frames of Framing.cs. Socket work runs
// in the background; every listener callback waits in a queue until Service() runs it on the
// caller's thread. The link ends in exactly one disconnect status: a failed connect, Disconnect(),
// the server closing (DisconnectByServer) or a socket error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        private readonly IPhotonPeerListener m_listener;
        private readonly ConcurrentQueue<Action> m_callbacks = new ConcurrentQueue<Action>();
        private readonly object m_lock = new object();
        private TcpClient m_client;
        private NetworkStream m_stream;
        private bool m_ended;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
        {
            m_listener = listener;
        }

        /// <summary>
        /// Starts connecting to "host:port"; the outcome comes through Service() as StatusCode.Connect
        /// or a disconnect status. The application name is not sent.
        /// </summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress.LastIndexOf(':');
            int port;
            if (colon < 0 || !int.TryParse(serverAddress.Substring(colon + 1), out port))
            {
                End(StatusCode.Disconnect);
                return false;
            }

            m_client = new TcpClient();
            m_client.ConnectAsync(serverAddress.Substring(0, colon), port).ContinueWith(OnConnectDone);
            return true;
        }

        private void OnConnectDone(Task connect)
        {
            lock (m_lock)
            {
                if (m_ended)
                    return;
                if (connect.IsFaulted)
                {
                    End(StatusCode.Disconnect);
                    return;
                }
                m_stream = m_client.GetStream();
                m_callbacks.Enqueue(() => m_listener.OnStatusChanged(StatusCode.Connect));
            }
            new Thread(ReadLoop) {IsBackground = true}.Start();
        }

        private void ReadLoop()
        {
            try
            {
                byte kind, code;
                byte[] payload;
                while (Framing.Read(m_stream, out kind, out code, out payload))
                {
                    var parameters = new Dictionary<byte, object> {{0, payload}};
                    if (kind == Framing.Response)
                        m_callbacks.Enqueue(() => m_listener.OnOperationResponse(
                            new OperationResponse {OperationCode = code, Parameters = parameters}));
                    else if (kind == Framing.Event)
                        m_callbacks.Enqueue(() => m_listener.OnEvent(new EventData {Code = code, Parameters = parameters}));
                }
                End(StatusCode.DisconnectByServer);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                End(StatusCode.Disconnect);
            }
        }

        /// <summary>
        /// Runs the queued callbacks on the calling thread.
        /// </summary>
        public void Service()
        {
            Action callback;
            while (m_callbacks.TryDequeue(out callback))
                callback();
        }

        public void Disconnect()
        {
            End(StatusCode.Disconnect);
        }

        /// <summary>
        /// Sends parameters[0] (the byte packet) as one operation frame; false when not connected.
        /// </summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> parameters, bool sendReliable)
        {
            lock (m_lock)
            {
                if (m_ended || m_stream == null)
                    return false;
                try
                {
                    Framing.Write(m_stream, Framing.Operation, customOpCode, (byte[]) parameters[0]);
                    return true;
                }
                catch (IOException)
                {
                    End(StatusCode.Disconnect);
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the link once and queues its one disconnect status.
        /// </summary>
        private void End(StatusCode status)
        {
            lock (m_lock)
            {
                if (m_ended)
                    return;
                m_ended = true;
                if (m_client != null)
                    m_client.Close();
                m_callbacks.Enqueue(() => m_listener.OnStatusChanged(status));
            }
        }
    }
}
