/*
 * Connects to a server through a Photon peer over TCP and turns the peer's callbacks into this
 * client's connect, disconnect and data events. Connect creates the peer, and Update must then be
 * called repeatedly, because the peer only handles traffic and runs its callbacks inside Service.
 * Send wraps a byte packet as parameter 0 of operation code 0. Incoming responses and events of
 * code 0 that carry a byte array under key 0 are raised through OnDataReceived. Status changes
 * become OnConnected, or OnDisconnected with a short reason string.
 */
using System.Collections.Generic;
using Core.Utility;
using ExitGames.Client.Photon;
using Network.Core.Connection;
using Network.Core.Logger;

namespace Network.Puzzle.Client.Connection
{
    public class PhotonNetworkClient : NetworkClient, IPhotonPeerListener
    {
        private const string AppName = "PuzzleServer";
     

        private PhotonPeer m_photonPeer;

        public override event System.Action OnConnected;
        public override event System.Action<string> OnDisconnected;
        protected override event System.Action<byte[]> OnDataReceived;

        public PhotonNetworkClient(string server) : base(server)
        {
        }

        public override void Connect()
        {
            base.Connect();
            // Each call builds a new peer with this object as its listener, replacing any earlier
            // peer.
            m_photonPeer = new PhotonPeer(this, ConnectionProtocol.Tcp);
            m_photonPeer.Connect(m_server, AppName);
        }

        public override void Update()
        {
            base.Update();

            // Until Connect runs the peer is null, so Update skips Service.
            if (m_photonPeer != null)
            {
                m_photonPeer.Service();
            }
        }

        public override void Disconnect()
        {
            NetworkLogger.LogInfo("Force disconnect from the server.");
            base.Disconnect();
            if(m_photonPeer != null)
            {
                m_photonPeer.Disconnect();
            }
        }

        protected override void Send(byte[] packet)
        {
            NetworkLogger.LogInfo("Send packet to server");
            // This uses the peer without a null check, so Connect must have run before any packet
            // is sent.
            m_photonPeer.OpCustom(0, new Dictionary<byte, object>() {
                { 0, packet }
            }, false);
        }

        // Called when debug message should be create.
        public void DebugReturn(DebugLevel level, string message)
        {

        }

        // Called when response to call should be returned.
        public void OnOperationResponse(OperationResponse response)
        {
            // Only code 0 is handled, matching the code Send uses, and other responses are dropped
            // silently.
            if (response.OperationCode == 0)
            {
                if (response.Parameters.ContainsKey((byte)0))
                {
                    // The as cast gives null when the value is not a byte array, so such payloads
                    // are ignored rather than throwing.
                    byte[] data = response.Parameters[(byte)0] as byte[];
                    if (data != null)
                    {
                        OnDataReceived.SafeInvoke(data);
                    }
                }
            }
        }

        // Called when asynchronous event is got.
        public void OnEvent(EventData eventData)
        {
            // Events follow the same code 0 and key 0 rule as operation responses.
            if(eventData.Code == 0)
            {
                if (eventData.Parameters.ContainsKey((byte)0))
                {
                    byte[] data = eventData.Parameters[(byte)0] as byte[];
                    if (data != null)
                    {
                        OnDataReceived.SafeInvoke(data);
                    }
                }
            }
        }

        // Called when peer status os changed.
        public void OnStatusChanged(StatusCode statusCode)
        {
            NetworkLogger.LogInfo("OnStatusChanged code=" + statusCode);

            // For example, TimeoutDisconnect raises OnDisconnected with "timeout". Both encryption
            // statuses are ignored, and any other status is only logged as a warning.
            switch (statusCode)
            {
                case StatusCode.Connect: OnConnected.SafeInvoke(); break;
                case StatusCode.Disconnect: OnDisconnected.SafeInvoke("unknown"); break;
                case StatusCode.TimeoutDisconnect: OnDisconnected.SafeInvoke("timeout"); break;
                case StatusCode.DisconnectByServer: OnDisconnected.SafeInvoke("server"); break;
                case StatusCode.DisconnectByServerUserLimit: OnDisconnected.SafeInvoke("server limit"); break;
                case StatusCode.DisconnectByServerLogic: OnDisconnected.SafeInvoke("server logic"); break;
                case StatusCode.EncryptionEstablished: break;
                case StatusCode.EncryptionFailedToEstablish: break;
                default:
                    NetworkLogger.LogWarning("Unknown status:" + statusCode);
                    break;
            }
        }
    }
}
