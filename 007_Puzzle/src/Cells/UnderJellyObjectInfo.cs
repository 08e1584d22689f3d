using Core;

namespace Puzzle.Cells
{
    /// <summary>
    /// Where an object hidden under jelly lies: Size.I columns to the right and Size.J lines down
    /// from UpLeftPoint.
    /// </summary>
    public class UnderJellyObjectInfo
    {
        public Index2D Size { get; set; }
        public Index2D UpLeftPoint { get; set; }
    }
}
