namespace Puzzle.Cells
{
    /// <summary>
    /// A blocker that goes at one hit and spreads while nobody clears it.
    /// </summary>
    public class ChocolateCell : ICell
    {
        public const string Name = "Chocolate";

        private readonly int m_id;
        public int Id
        {
            get { return m_id; }
        }

        public bool Matchable
        {
            get { return false; }
        }

        public bool Movable
        {
            get { return false; }
        }

        public ChocolateCell(int id)
        {
            m_id = id;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
