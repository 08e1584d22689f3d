/*
 * Extension checks on grid cells that other code uses to decide which cells are void, free,
 * blockers, or eligible targets for a booster cell.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle
{
    public static class CellExt
    {
        public static bool IsVoid(this ICell cell)
        {
            return cell is VoidCell;

        }

        public static bool IsFree(this ICell cell)
        {
            return cell.Id == -1;
        }
        
        /// <summary>
        /// Requires the index to be inside the grid and its cell to be neither void, a
        /// DownJewelCell nor a RocketCell; a booster cell there qualifies only when its Auto flag
        /// is false. Any other cell qualifies.
        /// </summary>
        internal static bool CanAddIndex(this IBoosterCell cell, CellGrid grid, Index2D index)
        {
            return grid.HasCell(index) && !grid[index].IsVoid() && !(grid[index] is DownJewelCell) && !(grid[index] is RocketCell) &&
                (!(grid[index] is IBoosterCell) || !(grid[index] as IBoosterCell).Auto);
        }

        internal static bool IsBlocker(this ICell cell)
        {
            return cell is Box || cell is ChocolateCell || cell is FreezedCell;
        }
    }
}
