/*
 * Base for packets sent from client to server, fixing PacketType to Client.
 */
namespace Network.Core.Packets
{
    public abstract class ClientPacket : Packet
    {
        protected ClientPacket() : base(PacketType.Client)
        {
        }
    }
}
