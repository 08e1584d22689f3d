using System;
using System.Collections.Generic;
using Core;

namespace Puzzle.Conditions
{
    /// <summary>
    /// One goal of a level. StartSteps is how much there is to do, StepCount how much is left;
    /// progress runs from 0 to exactly 1 when nothing is left.
    /// </summary>
    public abstract class Condition
    {
        protected readonly Settings m_settings;

        protected Condition(Settings settings, ConditionType type)
        {
            m_settings = settings;
        }

        public abstract int StartSteps { get; }

        /// <summary>
        /// What is left to do; with includeLayers every layer of a layered cell counts.
        /// </summary>
        public abstract int StepCount(Progress progress, CellGrid grid, bool includeLayers);

        public virtual float GetProgress(Progress progress, CellGrid grid)
        {
            if (StartSteps <= 0)
            {
                return 1f;
            }

            float left = (float)StepCount(progress, grid, false) / StartSteps;
            return Math.Max(0f, Math.Min(1f, 1f - left));
        }

        /// <summary>
        /// True when clearing the cell at index serves this goal.
        /// </summary>
        public virtual bool IsNearCondition(Index2D index, CellGrid grid)
        {
            return false;
        }

        /// <summary>
        /// Adds the cells a rocket or napkin should aim at: blockers first, goal jewels second.
        /// </summary>
        public virtual void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
        }
    }
}
