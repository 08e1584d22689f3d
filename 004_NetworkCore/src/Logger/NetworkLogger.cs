/*
 * Static fan-out logger: each message gets a level letter and the NetLogger tag, then goes to
 * every registered INetworkLogger at the matching level.
 */
using System.Collections.Generic;

namespace Network.Core.Logger
{
    public static class NetworkLogger
    {
        /// <summary>
        /// With no loggers registered, messages are dropped; adding one logger twice makes it
        /// receive each message twice.
        /// </summary>
        private static readonly List<INetworkLogger> s_loggers = new List<INetworkLogger>();

        public static void AddLogger(INetworkLogger logger)
        {
            s_loggers.Add(logger);
        }

        public static void RemoveLogger(INetworkLogger logger)
        {
            s_loggers.Remove(logger);
        }

        public static void Log(object message)
        {
            s_loggers.ForEach(c => c.Log("l:[NetLogger]: " + message));
        }

        public static void LogInfo(object message)
        {
            s_loggers.ForEach(c => c.LogInfo("i:[NetLogger]: " + message));
        }

        public static void LogError(object message)
        {
            s_loggers.ForEach(c => c.LogError("e:[NetLogger]: " + message));
        }

        public static void LogWarning(object message)
        {
            s_loggers.ForEach(c => c.LogWarning("w:[NetLogger]: " + message));
        }
    }
}
