/*
 * Tracks the box goal. The start count is the number of boxes in the level's settings, the
 * remainder is the number of boxes still on the grid, and every box is a high-priority target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Clear every box of the level.
    /// </summary>
    public class BoxCondition : Condition
    {
        public BoxCondition(Settings settings) : base(settings, ConditionType.BoxCells)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.JewelsSettings.BoxCells.Count; }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            // With includeLayers a box of 3 layers counts 3, otherwise 1, so boxes of 3 and 1
            // layers give 4 or 2.
            return grid.Indices().Where(i => grid[i] is Box).Sum(i => includeLayers ? ((Box)grid[i]).LayerCounter : 1);
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            // HasCell drops neighbours off the board before the grid is indexed.
            return index.Neighdors.Any(n => grid.HasCell(n) && grid[n] is Box);
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            hightPriority.AddRange(grid.Where(i => grid[i] is Box));
        }
    }
}
