/*
 * Base for packets sent from server to client, fixing PacketType to Server.
 */
namespace Network.Core.Packets
{
    public abstract class ServerPacket : Packet
    {
        protected ServerPacket() : base(PacketType.Server)
        {
        }
    }
}
