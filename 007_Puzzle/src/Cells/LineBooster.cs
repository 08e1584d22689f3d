using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears its line: the row on Axis2D.X, the column on Axis2D.Y.
    /// </summary>
    public class LineBooster : IBoosterCell
    {
        private readonly int m_id;
        private readonly int m_boosterId;
        private readonly Axis2D m_axis;

        public int Id
        {
            get { return m_id; }
        }

        public int BoosterId
        {
            get { return m_boosterId; }
        }

        public Axis2D Axis
        {
            get { return m_axis; }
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
            get { return new LineBooster(m_id, m_boosterId, m_axis); }
        }

        public LineBooster(int colourId, int boosterId, Axis2D axis)
        {
            m_id = colourId;
            m_boosterId = boosterId;
            m_axis = axis;
        }

        public List<Index2D> Activate(CellGrid grid, Index2D index)
        {
            List<Index2D> result = new List<Index2D>();
            int count = m_axis == Axis2D.X ? grid.Columns : grid.Lines;
            for (int k = 0; k < count; k++)
            {
                Index2D target = m_axis == Axis2D.X ? new Index2D(k, index.J) : new Index2D(index.I, k);
                if (target != index && this.CanAddIndex(grid, target))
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
