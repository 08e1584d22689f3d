/*
 * Collects the cells a boom booster clears: each cell of the square of side 2·radius+1 centred on
 * the booster, except the centre itself, that CanAddIndex accepts. Default rebuilds the booster
 * with the same colour, booster id and radius.
 */
using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Clears the square of the given radius around itself; radius 0 reaches nothing but the
    /// centre, which the booster never returns.
    /// </summary>
    public class BoomBooster : BoosterCell
    {
        private readonly int m_radius;

        public override IBoosterCell Default
        {
            get { return new BoomBooster(Id, BoosterId, m_radius); }
        }

        public BoomBooster(int colourId, int boosterId, int radius)
            : base(colourId, boosterId)
        {
            m_radius = radius;
        }

        public override List<Index2D> Activate(CellGrid grid, Index2D index)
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
    }
}
