// Part of the server stand-in: a request handler answers from the storage of the server the
// request came to and sends the answer back to the sender.
using Network.Core.Connection;
using Network.Core.Packets;

namespace PuzzleServer
{
    public abstract class RequestHandler<T> : PacketHandler<T> where T : ClientPacket
    {
        public override void Handle(T packet, ClientInfo from)
        {
            var server = Server.Of(from);
            server.Send(from, Answer(packet, server.Storage));
        }

        protected abstract ServerPacket Answer(T request, Storage storage);
    }
}
