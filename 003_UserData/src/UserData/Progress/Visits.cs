/*
 * Keeps timestamped app sessions from the last two weeks plus the first-entry time, and counts
 * them by day. Each InternalInitialize call appends one visit for the current session and prunes
 * old ones. Current reads the last item, so it needs that call to have run.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UserData.Settings;
using GameData.Progress;
using Utility;

namespace UserData.Progress
{
  public class Visit
  {
    public DateTime When { get; private set; }

    public bool Played { get; set; }

    public Visit(DateTime when)
    {
      When = when;
      Played = false;
    }
  }

  public class Visits
  {

    public List<Visit> All { get; set; }

    public Visit Current
    {
      get
      {
        return All.Last();
      }
    }

    public DateTime FirstEnter { get; set; }

    public int PlayedDays
    {
      get
      {
        // Counts whole calendar days since the first entry, so a first entry late yesterday gives
        // 1.
        return (int)(DateTime.Today - FirstEnter.Date).TotalDays;
      }
    }

    public int UniqDaysCount {
      get {
        var uniqDays = All.Select(x => x.When.Date).Distinct().Count();
        return uniqDays;
      }
    }

    private Balance m_balance = null;
    private Profile m_profile = null;

    public Visits()
    {
      All = new List<Visit>();
      FirstEnter = DateTime.MinValue;
    }

    internal void InternalInitialize(Balance balance, Profile profile)
    {
      m_balance = balance;
      m_profile = profile;
      if (FirstEnter == DateTime.MinValue)
      {
        FirstEnter = DateTime.Now;
        All.Add(new Visit(FirstEnter));
      }
      else
      {
        All.Add(new Visit(DateTime.Now));
      }

      var todayDate = Current.When.Date;
      // Keeps visits from the start of the day 14 days back, so today and 14 earlier calendar days
      // remain.
      var min = todayDate.AddDays(-14);
      Logger.Log(todayDate);
      Logger.Log(min);

      All.RemoveAll(c => c.When < min);
    }

    public int VisitsToday()
    {
      return All.Count(c => c.When.Date == DateTime.Today);
    }

    /// <summary>
    /// Checks each of the previous lastDays days, not today, for at least one played visit: played
    /// visits yesterday and three days ago give 2 for lastDays 3, and zero or negative gives 0.
    /// </summary>
    public int SessionsFor(int lastDays)
    {
      var date = DateTime.Today;
      int result = 0;
      for (int i = 1; i <= lastDays; i++)
      {
        var visitDate = date.AddDays(-1 * i);
        if(All.Any(c => c.When.Date == visitDate && c.Played))
        {
          result++;
        }
      }
      return result;
    }

  }
}
