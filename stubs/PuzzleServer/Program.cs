// Stand-in for the game's server, application "PuzzleServer": a console program on the project's
// own NetworkServer (004) and packets (005), over the TCP framing of the Photon stand-in. It keeps
// everything in memory. Usage: PuzzleServer [port] (default 4530), on 127.0.0.1 only.
using System;
using System.Threading;
using Network.Core.Logger;
using Network.Core.Packets;
using Network.Puzzle.Packets;

namespace PuzzleServer
{
    public static class Program
    {
        private static readonly object s_lock = new object();
        private static bool s_loaded;

        public static void Main(string[] args)
        {
            NetworkLogger.AddLogger(new ConsoleLogger());
            var server = Start(args.Length > 0 ? int.Parse(args[0]) : 4530);
            Console.WriteLine($"PuzzleServer listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads the packets and then this server's handlers (once per process), and starts a server
        /// with empty storage on 127.0.0.1 at the port; port 0 takes a free one.
        /// </summary>
        public static Server Start(int port)
        {
            lock (s_lock)
            {
                if (!s_loaded)
                {
                    Packet.LoadPackets(new PuzzlePacketContainer());
                    Packet.LoadHandlers(new ServerHandlers());
                    s_loaded = true;
                }
            }
            var server = new Server(port);
            server.Start();
            return server;
        }
    }
}
