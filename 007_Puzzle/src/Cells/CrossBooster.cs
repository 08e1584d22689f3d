using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears its row and its column (kind 0, two line boosters), or the three rows and three
    /// columns around it (kind 1, a line booster with a boom booster).
    /// </summary>
    public class CrossBooster : IBoosterCell
    {
        private readonly int m_id;
        private readonly int m_boosterId;
        private readonly int m_kind;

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
            get { return new CrossBooster(m_id, m_boosterId, m_kind); }
        }

        public CrossBooster(int colourId, int boosterId, int kind)
        {
            m_id = colourId;
            m_boosterId = boosterId;
            m_kind = kind;
        }

        public List<Index2D> Activate(CellGrid grid, Index2D index)
        {
            int width = m_kind == 1 ? 1 : 0;
            List<Index2D> result = new List<Index2D>();
            foreach (Index2D target in grid.Indices())
            {
                bool inRows = System.Math.Abs(target.J - index.J) <= width;
                bool inColumns = System.Math.Abs(target.I - index.I) <= width;
                if ((inRows || inColumns) && target != index && this.CanAddIndex(grid, target))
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
