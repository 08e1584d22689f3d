namespace Puzzle.Cells
{
    /// <summary>
    /// A blocker that goes at one hit and spreads while nobody clears it.
    /// </summary>
    public class ChocolateCell : SimpleCell
    {
        public const string Name = "Chocolate";

        public ChocolateCell(int id)
            : base(id, false, false)
        {
        }
    }
}
