// Part of the server stand-in: the container that finds the request handlers of this assembly.
using Network.Core.Packets;

namespace PuzzleServer
{
    public class ServerHandlers : HandlerContainer
    {
    }
}
