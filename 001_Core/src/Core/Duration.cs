/*
 * A millisecond count that converts to and from TimeSpan implicitly, so config values and time
 * arithmetic mix without casts.
 */
using System;

namespace Core
{
  /// <summary>
  /// A length of time for configs and saves, kept as milliseconds in Total.
  /// </summary>
  public struct Duration
  {
    public long Total { get; set; }

    public TimeSpan Span
    {
      get { return TimeSpan.FromMilliseconds(Total); }
    }

    public string ToSimpleString()
    {
      TimeSpan span = Span;
      // Hours show only from one hour up: 3,725,000 ms gives 1:02:05, and 125,000 ms gives 02:05.
      return span.TotalHours >= 1
        ? string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds)
        : string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
    }

    public override string ToString()
    {
      return Span.ToString();
    }

    public static implicit operator TimeSpan(Duration duration)
    {
      return duration.Span;
    }

    public static implicit operator Duration(TimeSpan span)
    {
      // The cast drops any fraction of a millisecond.
      return new Duration { Total = (long)span.TotalMilliseconds };
    }

    public static Duration operator -(Duration a, Duration b)
    {
      return new Duration { Total = a.Total - b.Total };
    }

    public static TimeSpan operator -(Duration a, TimeSpan b)
    {
      return a.Span - b;
    }
  }
}
