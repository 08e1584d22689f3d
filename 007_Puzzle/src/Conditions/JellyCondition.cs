/*
 * Tracks the jelly goal. Jelly sits in the grid's JellyLayer, not among the cells. The start count
 * comes from the level's jelly settings and the remainder from the indices that still have jelly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Clear all the jelly.
    /// </summary>
    public class JellyCondition : Condition
    {
        public JellyCondition(Settings settings) : base(settings, ConditionType.JellyCells)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.JewelsSettings.JellyCells.Count(); }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            // HasJelly picks the indices. With includeLayers, each JellyLayer entry is read as a
            // JellyCell for its layers, so jelly of 2 and 1 layers gives 3.
            return grid.Indices().Where(grid.HasJelly).Sum(i => includeLayers ? ((JellyCell)grid.JellyLayer[i]).LayerCounter : 1);
        }

        public override bool IsNearCondition(Index2D index, CellGrid grid)
        {
            return grid.HasJelly(index);
        }

        public override void GetTargetCells(CellGrid grid, List<Index2D> hightPriority, List<Index2D> lowPriority, Progress progress, Random rnd)
        {
            // Jelly lying under a rocket is not offered as a target.
            hightPriority.AddRange(grid.Where(i => grid.HasJelly(i) && !(grid[i] is RocketCell)));
        }
    }
}
