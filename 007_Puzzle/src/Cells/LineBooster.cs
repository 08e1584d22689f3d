/*
 * Lists the cells a line booster clears: each cell of its row (Axis2D.X) or its column (Axis2D.Y),
 * other than the booster itself, that CanAddIndex accepts. Default gives a new booster with the
 * same colour, booster id and axis.
 */
using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears its line: the row on Axis2D.X, the column on Axis2D.Y.
    /// </summary>
    public class LineBooster : BoosterCell
    {
        private readonly Axis2D m_axis;

        public Axis2D Axis
        {
            get { return m_axis; }
        }

        public override IBoosterCell Default
        {
            get { return new LineBooster(Id, BoosterId, m_axis); }
        }

        public LineBooster(int colourId, int boosterId, Axis2D axis)
            : base(colourId, boosterId)
        {
            m_axis = axis;
        }

        public override List<Index2D> Activate(CellGrid grid, Index2D index)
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
    }
}
