using System.Collections.Generic;
using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// A booster in a jewel colour: it matches and moves, is used up when fired and does not fire
    /// by itself unless the subclass says so.
    /// </summary>
    public abstract class BoosterCell : SimpleCell, IBoosterCell
    {
        private readonly int m_boosterId;

        public int BoosterId { get { return m_boosterId; } }

        public virtual bool Auto { get { return false; } }

        public ICell Activated { get { return Cell.Empty; } }

        public abstract IBoosterCell Default { get; }

        protected BoosterCell(int colourId, int boosterId)
            : base(colourId, true, true)
        {
            m_boosterId = boosterId;
        }

        public abstract List<Index2D> Activate(CellGrid grid, Index2D index);
    }
}
