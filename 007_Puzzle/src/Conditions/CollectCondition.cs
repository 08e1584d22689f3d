/*
 * Tracks one collect goal. StartSteps is the goal's Count, StepCount subtracts the jewels of its
 * colour recorded in Progress.CollectedJewels, and every jewel of that colour is a low-priority
 * target.
 */
using System;
using System.Collections.Generic;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Collect the jewels of one CollectGoal.
    /// </summary>
    public class CollectCondition : Condition
    {
        private readonly CollectGoal m_goal;

        public CollectCondition(Settings settings, CollectGoal goal) : base(settings, ConditionType.Collect)
        {
            m_goal = goal;
        }

        public override int StartSteps
        {
            get { return m_goal.Count; }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            int collected;
            // A colour missing from CollectedJewels leaves collected at 0, so the whole Count
            // remains.
            progress.CollectedJewels.TryGetValue(m_goal.ConfigId, out collected);
            // Clamped at 0: with Count 10 and 12 collected, 0 is left, not -2.
            return Math.Max(m_goal.Count - collected, 0);
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            // Only the cell at index itself is checked, not its neighbours.
            return grid[index].Id == m_goal.ConfigId;
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            foreach (Index2D index in grid.Indices())
            {
                // Rockets are left out of the targets even when their Id matches the goal colour.
                if (grid[index].Id == m_goal.ConfigId && !(grid[index] is RocketCell))
                {
                    lowPriority.Add(index);
                }
            }
        }
    }
}
