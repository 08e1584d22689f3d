/*
 * Sink contract that NetworkLogger forwards each prefixed message to.
 */
namespace Network.Core.Logger
{
    public interface INetworkLogger
    {
        void Log(string message);
        void LogInfo(string message);
        void LogError(string message);
        void LogWarning(string message);
    }
}
