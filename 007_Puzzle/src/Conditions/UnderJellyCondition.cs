/*
 * Tracks the goal of uncovering hidden objects. The start count is the number of object entries in
 * the level's settings, the remainder is what is left in the grid's UnderJellyLayer, and each
 * hidden index is a high-priority target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Uncover every object hidden under the jelly.
    /// </summary>
    public class UnderJellyCondition : Condition
    {
        public UnderJellyCondition(Settings settings) : base(settings, ConditionType.UnderJellyCondition)
        {
        }

        public override int StartSteps
        {
            get
            {
                IEnumerable<UnderJellyObjectInfo> objects = m_settings.Container.JewelsSettings.UnderJellyObjects;
                // A null list counts as 0 objects, and GetProgress then returns 1 at once.
                return objects == null ? 0 : objects.Count();
            }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            // Each entry still in UnderJellyLayer counts once, whatever its size; includeLayers is
            // ignored.
            return grid.UnderJellyLayer.Count;
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            return grid.HiddenUnderJelly(index);
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            // Hidden indices covered by a rocket are not offered as targets.
            hightPriority.AddRange(grid.Where(i => grid.HiddenUnderJelly(i) && !(grid[i] is RocketCell)));
        }
    }
}
