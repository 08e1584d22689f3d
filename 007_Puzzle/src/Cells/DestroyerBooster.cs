using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Made when a candy is swapped and fired at once: it clears every cell of its colour, or,
    /// when big (two candies), the whole board.
    /// </summary>
    public class DestroyerBooster : IBoosterCell
    {
        private readonly int m_id;
        private readonly int m_boosterId;
        private readonly bool m_big;

        public int Id
        {
            get { return m_id; }
        }

        public int BoosterId
        {
            get { return m_boosterId; }
        }

        public bool Matchable
        {
            get { return true; }
        }

        public bool Movable
        {
            get { return true; }
        }

        public bool Auto
        {
            get { return true; }
        }

        public ICell Activated
        {
            get { return Cell.Empty; }
        }

        public IBoosterCell Default
        {
            get { return new DestroyerBooster(m_id, m_boosterId, m_big); }
        }

        public DestroyerBooster(int colourId, int boosterId, bool big)
        {
            m_id = colourId;
            m_boosterId = boosterId;
            m_big = big;
        }

        public List<Index2D> Activate(CellGrid grid, Index2D index)
        {
            List<Index2D> result = new List<Index2D>();
            foreach (Index2D target in grid.Indices())
            {
                if ((m_big || grid[target].Id == m_id) && target != index && this.CanAddIndex(grid, target))
                {
                    result.Add(target);
                }
            }

            return result;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
