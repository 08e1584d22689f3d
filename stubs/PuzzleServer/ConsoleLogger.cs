// Part of the server stand-in: prints the network errors and warnings on the console.
using System;
using Network.Core.Logger;

namespace PuzzleServer
{
    public class ConsoleLogger : INetworkLogger
    {
        public void Log(string message)
        {
        }

        public void LogInfo(string message)
        {
        }

        public void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }

        public void LogWarning(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
