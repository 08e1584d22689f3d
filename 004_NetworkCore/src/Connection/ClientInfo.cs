/*
 * Identifies a network peer by connection id, remote IP and port, with fixed sentinel values for
 * an unknown peer and for the server. Equality is split: GetHashCode and the == and != operators
 * use only the connection id, while Equals also compares address and port.
 */
using System;

namespace Network.Core.Connection
{
    /// <summary>
    /// Describes client(server) info
    /// </summary>
    public struct ClientInfo
    {
        /// <summary>
        /// Connection id
        /// </summary>
        public int ConnectionId;
        /// <summary>
        /// Client(server) ip address
        /// </summary>
        public string RemoteIp;
        /// <summary>
        /// Client(server) port
        /// </summary>
        public int RemotePort;

        /// <summary>
        /// Unknown client connection
        /// </summary>
        public static ClientInfo Unknown
        {
            // int.MinValue marks an unknown connection; RemoteIp stays null and RemotePort zero.
            get { return new ClientInfo {ConnectionId = int.MinValue}; }
        }

        /// <summary>
        /// Server client connection
        /// </summary>
        public static ClientInfo Server
        {
            // The id -1 marks the server, kept apart from client connection ids.
            get { return new ClientInfo {ConnectionId = -1}; }
        }

        public override int GetHashCode()
        {
            return ConnectionId;
        }

        public bool Equals(ClientInfo other)
        {
            // With ids both 5 but ports 80 and 81, Equals returns false while == returns true.
            return ConnectionId == other.ConnectionId && string.Equals(RemoteIp, other.RemoteIp) &&
                   RemotePort == other.RemotePort;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ClientInfo && Equals((ClientInfo) obj);
        }

        public override string ToString()
        {
            return string.Format("ID={0}; Address={1}:{2}", ConnectionId, RemoteIp, RemotePort);
        }

        public static bool operator ==(ClientInfo c1, ClientInfo c2)
        {
            // Only ids are compared, so different addresses with the same id count as equal here.
            return c1.ConnectionId == c2.ConnectionId;
        }

        public static bool operator !=(ClientInfo c1, ClientInfo c2)
        {
            return !(c1 == c2);
        }
    }
}
