/*
 * Declares the four log levels that each logging sink must handle.
 */
namespace Utility
{
  public interface ILogger
  {
    void Log(string message);
    void LogInfo(string message);
    void LogError(string message);
    void LogWarning(string message);
  }
}
