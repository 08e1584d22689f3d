/*
 * Holds one level's saved progress for the player: attempts, three star flags, best score, status
 * and the extra lives it needs on top of its config. The Status and BestScore setters raise
 * internal events carrying the old value, so listeners can compare old and new. Status fires only
 * on a real change, while BestScore fires on every assignment, even an unchanged one.
 */
using System;
using Utility;
using UnityEngine;
using Core;
using Core.Utility;
using FullSerializer;
using UserData.Settings;
using GameData.Progress;

namespace UserData.Progress
{
  public class Level : GameData.Progress.Progress<LevelConfig>
  {
    internal event Action<Level, LevelStatus> OnLevelStatusChanged;

    internal event Action<Level, int> OnBestScoreChanged;

    [fsProperty]
    public int Attempts { get; set; }

    [fsProperty]
    public bool FirstStar { get; set; }

    [fsProperty]
    public bool SecondStar { get; set; }

    [fsProperty]
    public bool ThirdStar { get; set; }

    /// <summary>
    /// Ranks only the first two stars: SecondStar alone gives 2 even when FirstStar is false, and
    /// ThirdStar is never read.
    /// </summary>
    public int MasterLevel
    {
      get
      {
        if(SecondStar)
        {
          return 2;
        }
        else if(FirstStar)
        {
          return 1;
        }
        return 0;
      }
    }

    [fsProperty]
    public int BestScore
    {
      get
      {
        return m_bestScore;
      }
      set
      {
        PreviousBestScore = m_bestScore;
        m_bestScore = value;
        OnBestScoreChanged.SafeInvoke(this, PreviousBestScore);
      }
    }

    public int LifesRequiredFromPurchases { get; set; }

    public int LifesRequiredFromVisits { get; set; }

    /// <summary>
    /// LifesRequiredFromPurchases starts at -1, so with a config base of 3 and no visits the total
    /// is 2 until that count is set.
    /// </summary>
    public int LifesRequired
    {
      get
      {
        return Config.LifesRequired + LifesRequiredFromPurchases + LifesRequiredFromVisits;
      }
    }

    public int PreviousBestScore { get; set; }

    public bool GotEgg { get; set; }

    [fsProperty]
    public LevelStatus Status
    {
      get
      {
        return m_status;
      }
      set
      {
        if(m_status == value)
        {
          return;
        }
        LevelStatus old_status = m_status;
        m_status = value;
        OnLevelStatusChanged.SafeInvoke(this, old_status);
      }
    }

    private LevelStatus m_status = LevelStatus.NotAvailable;

    private int m_bestScore = 0;

    public Level() : this(-1) { }

    public Level(int id) : base(id)
    {
      BestScore = 0;
      Attempts = -1;
      FirstStar = false;
      SecondStar = false;
      ThirdStar = false;
      LifesRequiredFromPurchases = -1;
      LifesRequiredFromVisits = 0;
    }

  }
}
