/*
 * Tracks the ice goal. The start count comes from the level's ice settings, the remainder from the
 * frozen cells still on the grid, and every frozen cell is a high-priority target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Break all the ice.
    /// </summary>
    public class FreezedCondition : Condition
    {
        public FreezedCondition(Settings settings) : base(settings, ConditionType.FreezedCells)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.JewelsSettings.IceCells.Count(); }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            // With includeLayers, ice of 2 layers counts 2, otherwise 1; cells of 2 and 1 layers
            // give 3 or 2.
            return grid.Indices().Where(i => grid[i] is FreezedCell).Sum(i => includeLayers ? ((FreezedCell)grid[i]).LayerCounter : 1);
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            // Unlike the box and chocolate goals, only the cell at index itself is checked.
            return grid[index] is FreezedCell;
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            hightPriority.AddRange(grid.Where(i => grid[i] is FreezedCell));
        }
    }
}
