/*
 * A non-generic base lets containers store handlers for different packets together; the generic
 * subclass casts the packet to T and calls the typed Handle.
 */
using Network.Core.Connection;
using Network.Core.Logger;

namespace Network.Core.Packets
{
    public abstract class PacketHandler
    {
        internal abstract void Handle(Packet packet, ClientInfo from);
    }

    public abstract class PacketHandler<T> : PacketHandler where T : Packet
    {
        public abstract void Handle(T packet, ClientInfo from);
        internal override void Handle(Packet packet, ClientInfo from)
        {
            Handle((T)packet, from);
        }
    }
}
