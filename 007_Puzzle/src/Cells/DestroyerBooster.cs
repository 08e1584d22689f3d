using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Made when a candy is swapped and fired at once: it clears every cell of its colour, or,
    /// when big (two candies), the whole board.
    /// </summary>
    public class DestroyerBooster : BoosterCell
    {
        private readonly bool m_big;

        public override bool Auto
        {
            get { return true; }
        }

        public override IBoosterCell Default
        {
            get { return new DestroyerBooster(Id, BoosterId, m_big); }
        }

        public DestroyerBooster(int colourId, int boosterId, bool big)
            : base(colourId, boosterId)
        {
            m_big = big;
        }

        public override List<Index2D> Activate(CellGrid grid, Index2D index)
        {
            List<Index2D> result = new List<Index2D>();
            foreach (Index2D target in grid.Indices())
            {
                if ((m_big || grid[target].Id == Id) && target != index && this.CanAddIndex(grid, target))
                {
                    result.Add(target);
                }
            }

            return result;
        }
    }
}
