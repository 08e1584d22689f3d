using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle.Cells;
using Puzzle.Steps;

namespace Puzzle.Helpers
{
    /// <summary>
    /// Adds to a chain the steps of one action and the cascade that follows it.
    /// </summary>
    public static class StepHelper
    {
        public static void ProcessGrid(StepChain chain, bool allowSpawns)
        {
            ProcessGrid(chain, allowSpawns, Axis2D.O);
        }

        /// <summary>
        /// Clears matches until none is left: rockets caught in a match fire first, then the match
        /// goes and the board refills. A down jewel that has reached the bottom of its column is
        /// taken off too, which counts it as brought down. The axis is that of the player's move;
        /// MatchStep replaces it for the cells it sees moved.
        /// </summary>
        public static void ProcessGrid(StepChain chain, bool allowSpawns, Axis2D axis)
        {
            bool changed = true;
            while (changed)
            {
                changed = false;

                if (Matching.HasMatches(chain.Grid))
                {
                    List<Match> matches = Matching.FindMatches(chain.Grid);
                    foreach (Match match in matches)
                    {
                        match.LastMoveAxis = axis;
                        match.LastMovePoint = match.Indices[0];
                    }

                    // Made before the rockets fly, so it still sees which cells moved.
                    MatchStep matchStep = new MatchStep(chain, matches);
                    List<Index2D> rockets = matches.SelectMany(m => m.Indices).Distinct().Where(i => chain.Grid[i] is RocketCell).ToList();
                    if (rockets.Count > 0)
                    {
                        chain.AddStep(new ActivateRocketsStep(chain, rockets), allowSpawns);
                    }
                    chain.AddStep(matchStep, allowSpawns);
                    chain.AddStep(new DiagonalFillStep(chain, allowSpawns), allowSpawns);
                    changed = true;
                }

                Index2D[] arrived = chain.Grid.Where(i => chain.Grid[i] is DownJewelCell && IsBottom(chain.Grid, i)).ToArray();
                if (arrived.Length > 0)
                {
                    chain.AddStep(new DestroyJewelsStep(chain, arrived), allowSpawns);
                    chain.AddStep(new DiagonalFillStep(chain, allowSpawns), allowSpawns);
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Refills the free cells, if any; finds no matches.
        /// </summary>
        public static void NormalizeGrid(StepChain chain, bool allowSpawns)
        {
            if (chain.Grid.Indices().Any(i => chain.Grid[i].IsFree()))
            {
                chain.AddStep(new DiagonalFillStep(chain, allowSpawns), allowSpawns);
            }
        }

        public static void DestroyJewels(StepChain chain, bool allowSpawns, params Index2D[] indices)
        {
            chain.AddStep(new DestroyJewelsStep(chain, indices), allowSpawns);
            NormalizeGrid(chain, allowSpawns);
            ProcessGrid(chain, allowSpawns);
        }

        /// <summary>
        /// Radius -1 takes the boom booster radius of the settings.
        /// </summary>
        public static void ActivateBoomBonus(StepChain chain, bool allowSpawns, Index2D index, int radius)
        {
            ActivateBoomBonusStep step = radius == -1 ? new ActivateBoomBonusStep(chain, index) : new ActivateBoomBonusStep(chain, index, radius);
            chain.AddStep(step, allowSpawns);
            NormalizeGrid(chain, allowSpawns);
            ProcessGrid(chain, allowSpawns);
        }

        /// <summary>
        /// A free swap: it is kept even when it makes no match.
        /// </summary>
        public static void ReplaceJewels(StepChain chain, bool allowSpawns, Index2D index1, Index2D index2)
        {
            chain.AddStep(new ReplaceJewelStep(chain, index1, index2), allowSpawns);
            ProcessGrid(chain, allowSpawns);
        }

        /// <summary>
        /// Fires the boosters and candies among the indices in one step, then refills the board and
        /// clears what that matches. Indices holding neither are skipped.
        /// </summary>
        public static void ActivateBoosterOrCandy(StepChain chain, bool allowSpawns, params Index2D[] indices)
        {
            List<Index2D> boosters = indices.Distinct().Where(i => chain.Grid[i] is IBoosterCell).ToList();
            List<Index2D> candies = indices.Distinct().Where(i => chain.Grid[i] is CandyCell).ToList();

            if (boosters.Count > 0 && candies.Count > 0)
            {
                chain.AddStep(new ActivateBoosterAndCandyStep(chain, boosters.Concat(candies).ToList()), allowSpawns);
            }
            else if (boosters.Count > 0)
            {
                chain.AddStep(new ActivateBoostersStep(chain, boosters), allowSpawns);
            }
            else if (candies.Count > 0)
            {
                chain.AddStep(new ActivateCandyStep(chain, candies), allowSpawns);
            }
            else
            {
                return;
            }

            NormalizeGrid(chain, allowSpawns);
            ProcessGrid(chain, allowSpawns);
        }

        /// <summary>
        /// After a move that removed no chocolate, the chocolate spreads by one cell.
        /// </summary>
        public static void CheckChocoCapture(StepChain chain, bool allowSpawns)
        {
            if (chain.Activator != ChainActivator.Move ||
                chain.Steps.OfType<GameStep>().Any(s => s.Unchoco.Count > 0) ||
                !chain.Grid.Indices().Any(i => chain.Grid[i] is ChocolateCell))
            {
                return;
            }

            chain.AddStep(new ChocoCaptureStep(chain), allowSpawns);
        }

        /// <summary>
        /// Nothing but void lies below the index in its column.
        /// </summary>
        private static bool IsBottom(CellGrid grid, Index2D index)
        {
            for (int j = index.J - 1; j >= 0; j--)
            {
                if (!grid[index.I, j].IsVoid())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
