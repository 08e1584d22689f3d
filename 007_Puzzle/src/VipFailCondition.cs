/*
 * Tracks how many of the VIP fail goal jewels remain to be collected, reading the configured ids
 * and count from settings. StepCount subtracts the collected totals for those ids from the start
 * count and floors the result at zero. Game.VipRestore lowers those totals, which raises the
 * remaining count again. GetTargetCells splits the board into shuffled high-priority cells
 * (blockers and jelly-covered cells) and low-priority goal jewels. Restore keeps separate counters
 * for each way extra moves were bought.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;

public class VipFailCondition : Condition
{
    public VipFailCondition(Settings settings) : base(settings, ConditionType.VipFailCondition)
    {
        // The list from settings is stored as the same object, so Id and this condition see any
        // later changes to it.
        m_ids = settings.Container.GoalsSettings.VipFailCollectGoal.ConfigIds;
        m_startCount = settings.Container.GoalsSettings.VipFailCollectGoal.Count;
    }

    private readonly int m_startCount;
    private readonly List<int> m_ids;
    public List<int> Id => m_ids;

    public override int StartSteps => m_startCount;

    public int RestoreMoneyCount { get; private set; }
    public int RestoreFriendCount { get; private set; }
    public int RestoreAdsCount { get; private set; }

    /// <summary>
    /// Counts a restore by its source; any AddMovesType without a case here changes no counter.
    /// </summary>
    public void Restore(AddMovesType addMovesType)
    {
        switch (addMovesType)
        {
            case AddMovesType.Ads:
                RestoreAdsCount++;
                break;
            case AddMovesType.Friend:
                RestoreFriendCount++;
                break;
            case AddMovesType.Money:
                RestoreMoneyCount++;
                break;
        }
    }

    public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
    {
        int collectedCount = 0;

        foreach (var goalId in m_ids)
        {
            if (progress.CollectedJewels.ContainsKey(goalId))
            {
                collectedCount += progress.CollectedJewels[goalId];
            }
        }

        // Example: start count 10 with 4 and 3 collected gives 3; collecting 12 gives 0, never a
        // negative value.
        return Math.Max(m_startCount - collectedCount, 0);
    }

    public override bool IsNearCondition(Index2D index, CellGrid grid)
    {
        return Id.Contains(grid[index].Id);
    }

    public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
    {
        // Rockets are never targets. A cell can land in only one list, because blockers and jelly
        // take priority over goal ids. Both lists are appended to, not cleared.
        foreach (var index in grid.Indices())
        {
            if (grid[index] is RocketCell)
                continue;

            if (grid[index].IsBlocker() || grid.HasJelly(index) || grid.HiddenUnderJelly(index))
            {
                hightPriority.Add(index);
                continue;
            }

            if (m_ids.Contains(grid[index].Id))
                lowPriority.Add(index);
        }

        // Only the high-priority list is shuffled; low-priority cells stay in grid index order.
        ArrayUtility.Shuffle(hightPriority, rnd);
    }
}
