namespace Puzzle.Cells
{
    /// <summary>
    /// The colour bomb: it moves but never matches; when destroyed it clears one colour.
    /// </summary>
    public class CandyCell : SimpleCell
    {
        public CandyCell(int id)
            : base(id, false, true)
        {
        }
    }
}
