using System.Collections.Generic;
using Network.Core.Logger;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// The Network collection keeps these tests from running in parallel with others that touch the
    /// static logger list.
    /// </summary>
    [Collection("Network")]
    public class NetworkLoggerTests
    {
        private class RecordingLogger : INetworkLogger
        {
            public readonly List<string> Messages = new List<string>();

            public void Log(string message) { Messages.Add("Log " + message); }
            public void LogInfo(string message) { Messages.Add("Info " + message); }
            public void LogError(string message) { Messages.Add("Error " + message); }
            public void LogWarning(string message) { Messages.Add("Warning " + message); }
        }

        [Fact]
        public void MessagesReachAnAddedLoggerAndNotARemovedOne()
        {
            var kept = new RecordingLogger();
            var removed = new RecordingLogger();
            NetworkLogger.AddLogger(kept);
            NetworkLogger.AddLogger(removed);
            // A logger removed before a message is sent must not receive it.
            NetworkLogger.RemoveLogger(removed);

            NetworkLogger.Log("one");
            NetworkLogger.LogInfo("two");
            NetworkLogger.LogError("three");
            NetworkLogger.LogWarning("four");
            // The kept logger is removed so the static list does not hold it for other tests.
            NetworkLogger.RemoveLogger(kept);

            // Only the start and end are matched, so text the logger adds between the level and
            // the message does not fail the test.
            Assert.Contains(kept.Messages, c => c.StartsWith("Log ") && c.EndsWith("one"));
            Assert.Contains(kept.Messages, c => c.StartsWith("Info ") && c.EndsWith("two"));
            Assert.Contains(kept.Messages, c => c.StartsWith("Error ") && c.EndsWith("three"));
            Assert.Contains(kept.Messages, c => c.StartsWith("Warning ") && c.EndsWith("four"));
            Assert.Empty(removed.Messages);
        }
    }
}
