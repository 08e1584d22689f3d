/*
 * Times named code sections with one Stopwatch per name, kept in a static dictionary shared by all
 * callers. Start creates an entry on first use, and Stop throws for any name that was never
 * started. Each entry throws when started while running or stopped while stopped, so Start and
 * Stop must alternate for each name. The stopwatch is never reset, so time keeps adding up over
 * repeated runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Utility.ChronoProfiler
{
  public static class Chrono 
  {
    public static void Start(string name)
    {
      if(!data.ContainsKey(name))
      {
        data[name] = new ChronoEntry(name);
      }      
      data[name].Start();
    }
    public static void Stop(string name)
    {
      if (!data.ContainsKey(name))
        throw new ApplicationException(
          string.Format("Entry '{0}' not existing.", name));
      
      data[name].Stop();
    }

    private static Dictionary<string, ChronoEntry> data = 
      new Dictionary<string, ChronoEntry>();
  }

  public class ChronoEntry
  {
    public string Name { get; }
    /// <summary>
    /// Counts successful Start calls; three Start/Stop pairs leave 3.
    /// </summary>
    public int StartCount { get; private set; }

    private readonly Stopwatch m_stopwatch = new Stopwatch();

    public ChronoEntry(string name)
    {
      Name = name;
      StartCount = 0;
    }

    public void Start()
    {
      // Starting twice without a Stop in between, as a recursive timed call would, throws instead
      // of restarting the timer.
      if(m_stopwatch.IsRunning)
        throw new ApplicationException(
          string.Format("Entry '{0}' already running. Is there recursive call?", Name));
        
      m_stopwatch.Start();
      StartCount++;
    }
    public void Stop()
    {
      if (!m_stopwatch.IsRunning)
        throw new ApplicationException(
          string.Format("Entry '{0}' already stopped.", Name));

      m_stopwatch.Stop();
    }
    public bool IsRunning()
    {
      return m_stopwatch.IsRunning;
    }
  }
}
