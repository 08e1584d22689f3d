using System.Collections.Generic;
using Core;

namespace Puzzle
{
    /// <summary>
    /// A booster in a jewel colour: Id is the colour, BoosterId the behaviour id from the settings.
    /// </summary>
    public interface IBoosterCell : ICell
    {
        /// <summary>
        /// The indices the booster reaches when it fires at index.
        /// </summary>
        List<Index2D> Activate(CellGrid grid, Index2D index);

        /// <summary>
        /// What stays in the cell after firing; Id -1 means the booster is used up.
        /// </summary>
        ICell Activated { get; }

        /// <summary>
        /// Fires by itself: other boosters and candies leave it alone.
        /// </summary>
        bool Auto { get; }

        int BoosterId { get; }

        /// <summary>
        /// A new, unfired booster of the same kind and colour.
        /// </summary>
        IBoosterCell Default { get; }
    }
}
