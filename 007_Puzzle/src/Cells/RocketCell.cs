namespace Puzzle.Cells
{
    /// <summary>
    /// A jewel that, when caught in a match, flies off to destroy one target. It keeps its colour,
    /// so it matches and counts like a jewel.
    /// </summary>
    public class RocketCell : SimpleCell
    {
        public RocketCell(int id)
            : base(id, true, true)
        {
        }
    }
}
