/*
 * Packet direction: Client packets go to the server, Server packets to clients.
 */
namespace Network.Core.Packets
{
    public enum PacketType
    {
        Client,
        Server
    }
}
