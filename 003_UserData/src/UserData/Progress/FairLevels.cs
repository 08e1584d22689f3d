/*
 * Manages the fair's levels. It builds them from FairLevelConfig entries, sorts them by number and
 * sets each status from CurrentIndex: earlier levels Cleard, the current one Available, later ones
 * NotAvailable. Clearing the current level moves the index on. The next level becomes Available
 * unless its recipe is a device recipe, and that case, or running past the last level, completes
 * the fair. Fail and StartFairAction return to the first level, while TempFail and RestoreIndex
 * save and bring back the index without touching any status.
 */
namespace UserData.Progress
{
  using System.Linq;
  using Core.Utility;
  using GameData.Progress;
  using UserData.Settings;

  public class FairLevels : Levels
  {
    public override event System.Action<Level, LevelStatus> OnLevelStatusChanged;
    /// <summary>
    /// CurrentIndex saved by TempFail and brought back by RestoreIndex; there is one slot, so a
    /// second TempFail overwrites it.
    /// </summary>
    private int m_rsvCurrentIndex = 0;

    internal override void InternalInitialize(Balance balance, Profile profile)
    {
      m_balance = balance;
      m_profile = profile;

      foreach (FairLevelConfig config in balance.GetConfigs<FairLevelConfig>())// Восстанавливаем\создаем уровни из каталога
      {
        // Reuses a level already in All, such as one loaded from saved data, so its status is
        // kept.
        Level level = this[config]; 
        if (level == null)
        {
          level = new Level(config.Id);
          All.Add(level);
        }

        level.Config = m_balance.GetConfig<LevelConfig>(level.ConfigId);
      }
      All.RemoveAll(c => balance.GetConfig<LevelConfig>(c.ConfigId) == null);//удаляем уровни отсутствующие в каталоге
      // After sorting by Config.Number, a level's position in the list is its play order, which
      // the CurrentIndex loop below depends on.
      All = All.OrderBy(c => c.Config.Number).ToList();

      for (int i = 0; i < All.Count; i++)// устанавливаем состояния уровней в соответсвии с текущим индексом
      {	// [Cleared][Cleared][Cleared][Cleared][Available][NotAvailable][NotAvailable][NotAvailable]
        // For example, with CurrentIndex 2 and five levels: 0 and 1 become Cleard, 2 becomes
        // Available, and 3 and 4 become NotAvailable.
        if (i < CurrentIndex)
        {
          if (All[i].Status != LevelStatus.Cleard)//отмечаем как выполенные
          {
            All[i].Status = LevelStatus.Cleard;
          }
        }
        else if (i == CurrentIndex)
        {
          if (All[i].Status != LevelStatus.Available)
          {
            All[i].Status = LevelStatus.Available;
          }
        }
        else
        {
          if (All[i].Status != LevelStatus.NotAvailable)
          {
            All[i].Status = LevelStatus.NotAvailable;
          }
        }
      }
      foreach (var level in All)
      {
        // Subscribed only after the statuses above are set, so those first assignments do not move
        // the index.
        level.OnLevelStatusChanged += OnLevelStatusChangedHandler;
      }

    }

    public override Puzzle.HelpType GetHelpTypeForLevel(Level level)
    {
      return Puzzle.HelpType.None;
    }

    private void OnLevelStatusChangedHandler(Level level, LevelStatus oldStatus)
    {
      if (level == Current && level.Status == LevelStatus.Cleard)//если завершили выполнение текущего уровня переходим на следующие
      {
        // Current is read again after the increment and now points at the next level, or is null
        // past the end.
        CurrentIndex++;

        if (Current != null)
        {
          if (!m_profile.Recipes[Current].Config.IsDeviceRecipe)
          {
            Current.Status = LevelStatus.Available;
          }
          else
          {
            m_profile.FairData.CompleteFair();
          }
        }
        else
        {
          m_profile.FairData.CompleteFair();
        }
 
      }

      // Passed on for every level's change, not only the current one.
      ActionUtility.SafeInvoke(OnLevelStatusChanged, level, oldStatus);
    }

    public void Fail()
    {
      foreach (var l in All)
      {
        l.Status = LevelStatus.NotAvailable;
      }
      // All[0] is indexed directly, so All must not be empty.
      All[0].Status = LevelStatus.Available;

      CurrentIndex = 0;
    }

    public void TempFail()
    {
      m_rsvCurrentIndex = CurrentIndex;
      // Only the index changes; the levels keep their statuses.
      CurrentIndex = 0;
    }

    public void RestoreIndex()
    {
      CurrentIndex = m_rsvCurrentIndex;
    }

    public void StartFairAction()
    {
      foreach (var l in All)
      {
        l.Status = LevelStatus.NotAvailable;
      }
      All[0].Status = LevelStatus.Available;

      CurrentIndex = 0;
    }

  }
}
