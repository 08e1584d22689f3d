/*
 * Sends each message to every registered ILogger sink, prefixed with a level letter and a fixed
 * tag. The sinks live in a static list, so registration is global and lasts until the sink is
 * removed.
 */
using System.Collections.Generic;

namespace Utility
{
  public static class Logger 
  {
    public static void AddLogger(ILogger logger)
    {
      // Duplicates are allowed; a sink added twice gets each message twice.
      s_loggers.Add(logger);
    }

    public static void RemoveLogger(ILogger logger)
    {
      // List.Remove drops only the first occurrence of the sink.
      s_loggers.Remove(logger);
    }

    public static void Log(object message) 
    {      
      // A null message concatenates as empty, so sinks get just the prefix.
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

    private static List<ILogger> s_loggers = new List<ILogger>();
  }
}
