using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears the square of the given radius around itself; radius 0 reaches nothing but the
    /// centre, which the booster never returns.
    /// </summary>
    public class BoomBooster : IBoosterCell
    {
        private readonly int m_id;
        private readonly int m_boosterId;
        private readonly int m_radius;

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
            get { return false; }
        }

        public ICell Activated
        {
            get { return Cell.Empty; }
        }

        public IBoosterCell Default
        {
            get { return new BoomBooster(m_id, m_boosterId, m_radius); }
        }

        public BoomBooster(int colourId, int boosterId, int radius)
        {
            m_id = colourId;
            m_boosterId = boosterId;
            m_radius = radius;
        }

        public List<Index2D> Activate(CellGrid grid, Index2D index)
        {
            List<Index2D> result = new List<Index2D>();
            for (int i = index.I - m_radius; i <= index.I + m_radius; i++)
            {
                for (int j = index.J - m_radius; j <= index.J + m_radius; j++)
                {
                    Index2D target = new Index2D(i, j);
                    if (target != index && this.CanAddIndex(grid, target))
                    {
                        result.Add(target);
                    }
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
