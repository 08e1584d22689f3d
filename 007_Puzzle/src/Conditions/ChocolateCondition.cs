/*
 * Tracks the chocolate goal. The start count comes from the level's chocolate settings, the
 * remainder from the chocolate now on the grid, and every chocolate cell is a high-priority
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Clear all chocolate, including what has spread.
    /// </summary>
    public class ChocolateCondition : Condition
    {
        public ChocolateCondition(Settings settings) : base(settings, ConditionType.ChocolateCells)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.JewelsSettings.ChocoCells.Count; }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            // Chocolate has no layers, so includeLayers is ignored. Spread chocolate counts too,
            // so the remainder can exceed StartSteps, and GetProgress then clamps progress to 0.
            return grid.Indices().Count(i => grid[i] is ChocolateCell);
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            return index.Neighdors.Any(n => grid.HasCell(n) && grid[n] is ChocolateCell);
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            hightPriority.AddRange(grid.Where(i => grid[i] is ChocolateCell));
        }
    }
}
