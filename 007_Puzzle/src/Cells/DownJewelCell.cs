namespace Puzzle.Cells
{
    /// <summary>
    /// An item that must fall to the bottom of the board. It moves but never matches.
    /// </summary>
    public class DownJewelCell : SimpleCell
    {
        public const string Name = "DownJewel";

        public DownJewelCell(int id)
            : base(id, false, true)
        {
        }
    }
}
