using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears its row and its column (kind 0, two line boosters), or the three rows and three
    /// columns around it (kind 1, a line booster with a boom booster).
    /// </summary>
    public class CrossBooster : BoosterCell
    {
        private readonly int m_kind;

        public override IBoosterCell Default
        {
            get { return new CrossBooster(Id, BoosterId, m_kind); }
        }

        public CrossBooster(int colourId, int boosterId, int kind)
            : base(colourId, boosterId)
        {
            m_kind = kind;
        }

        public override List<Index2D> Activate(CellGrid grid, Index2D index)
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
    }
}
