/*
 * Builds a level's goal checks from its settings and answers queries against them, taking the
 * progress and grid on every call. The constructor always adds the score check, then one check for
 * each goal type the settings list, and one per collect goal. Progress is the minimum over the
 * checks, so one lagging goal holds the level back. ForceDone overrides only IsDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Puzzle.Conditions
{
    /// <summary>
    /// The win goals of a level: always the score, plus every goal the settings list. The level is
    /// won when each goal is done.
    /// </summary>
    public class WinCondition
    {
        /// <summary>
        /// Never empty after construction because the score check is always added, so Min in
        /// GetProgress cannot fail on an empty list.
        /// </summary>
        private readonly List<Condition> m_conditions = new List<Condition>();

        /// <summary>
        /// When true, IsDone reports a win whatever the goals show; GetProgress and
        /// IsAdditGoalsDone ignore it.
        /// </summary>
        public bool ForceDone { get; set; }

        public WinCondition(Settings settings)
        {
            IGoalsSettings goals = settings.Container.GoalsSettings;
            // Copied once so the repeated Contains checks below do not enumerate the settings
            // sequence again.
            List<ConditionType> types = goals.GoalsList.ToList();

            m_conditions.Add(new ScoreCondition(settings));
            if (types.Contains(ConditionType.Collect))
            {
                // Two collect goals give two entries here; GetCondition<CollectCondition> returns
                // only the first.
                foreach (CollectGoal goal in goals.CollectGoals)
                {
                    m_conditions.Add(new CollectCondition(settings, goal));
                }
            }
            if (types.Contains(ConditionType.DownJewel))
            {
                m_conditions.Add(new DownJewelCondition(settings));
            }
            if (types.Contains(ConditionType.BoxCells))
            {
                m_conditions.Add(new BoxCondition(settings));
            }
            if (types.Contains(ConditionType.ChocolateCells))
            {
                m_conditions.Add(new ChocolateCondition(settings));
            }
            if (types.Contains(ConditionType.FreezedCells))
            {
                m_conditions.Add(new FreezedCondition(settings));
            }
            if (types.Contains(ConditionType.JellyCells))
            {
                m_conditions.Add(new JellyCondition(settings));
            }
            if (types.Contains(ConditionType.UnderJellyCondition))
            {
                m_conditions.Add(new UnderJellyCondition(settings));
            }
            if (types.Contains(ConditionType.VipWinCondition))
            {
                m_conditions.Add(new VipWinCondition(settings));
            }
        }

        /// <summary>
        /// The progress of the goal that is furthest behind.
        /// </summary>
        public float GetProgress(Progress progress, CellGrid grid)
        {
            // Example: score at 1.0 and jelly at 0.4 gives 0.4.
            return m_conditions.Min(c => c.GetProgress(progress, grid));
        }

        public bool IsDone(Progress progress, CellGrid grid)
        {
            return ForceDone || m_conditions.All(c => c.GetProgress(progress, grid) >= 1f);
        }

        /// <summary>
        /// Every goal but the score is done.
        /// </summary>
        public bool IsAdditGoalsDone(Progress progress, CellGrid grid)
        {
            // With the score as the only goal, the filtered sequence is empty and All returns
            // true.
            return m_conditions.Where(c => !(c is ScoreCondition)).All(c => c.GetProgress(progress, grid) >= 1f);
        }

        public T GetCondition<T>() where T : Condition
        {
            // Null when no check of that type was added.
            return m_conditions.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetConditions<T>() where T : Condition
        {
            return m_conditions.OfType<T>();
        }

        public bool IsNearCondition(Index2D index, CellGrid grid)
        {
            return m_conditions.Any(c => c.IsNearCondition(index, grid));
        }

        /// <summary>
        /// The targets of every goal, each index once.
        /// </summary>
        public void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            foreach (Condition condition in m_conditions)
            {
                List<Index2D> high = new List<Index2D>();
                List<Index2D> low = new List<Index2D>();
                condition.GetTargetCells(grid, high, low, progress, rnd);
                // An index already in the caller's list, including one added by an earlier goal,
                // is skipped.
                hightPriority.AddRange(high.Where(i => !hightPriority.Contains(i)));
                // A low-priority index is left out when it is already in either list at this
                // point.
                lowPriority.AddRange(low.Where(i => !lowPriority.Contains(i) && !hightPriority.Contains(i)));
            }
        }
    }
}
