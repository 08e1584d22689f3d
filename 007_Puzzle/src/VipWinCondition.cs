/*
 * Tracks how many VIP win goal jewels remain, with the same counting and target ranking as
 * VipFailCondition. It reads the VipWinCollectGoals settings instead and keeps no restore
 * counters. Remaining is the start count minus the collected totals for the configured ids,
 * floored at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Conditions;

public class VipWinCondition : Condition
{
    public VipWinCondition(Settings settings) : base(settings, ConditionType.VipWinCondition)
    {
        m_ids = settings.Container.GoalsSettings.VipWinCollectGoals.ConfigIds;
        m_startCount = settings.Container.GoalsSettings.VipWinCollectGoals.Count;
    }

    private readonly int m_startCount;
    private readonly List<int> m_ids;
    public List<int> Id => m_ids;

    public override int StartSteps => m_startCount;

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

        // Example: start count 8 with 5 collected across the ids gives 3; collected totals at or
        // above 8 give 0.
        return Math.Max(m_startCount - collectedCount, 0);
    }

    public override bool IsNearCondition(Index2D index, CellGrid grid)
    {
        return Id.Contains(grid[index].Id);
    }

    /// <summary>
    /// Rockets are skipped. Blockers and jellied or hidden-under-jelly cells go to the shuffled
    /// high-priority list. Cells with a goal id go to the unshuffled low-priority list.
    /// </summary>
    public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
    {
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

        ArrayUtility.Shuffle(hightPriority, rnd);
    }
}
