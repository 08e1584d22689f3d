namespace Puzzle.Cells
{
    /// <summary>
    /// A jewel that, when caught in a match, flies off to destroy one target. It keeps its colour,
    /// so it matches and counts like a jewel.
    /// </summary>
    public class RocketCell : ICell
    {
        private readonly int m_id;
        public int Id
        {
            get { return m_id; }
        }

        public bool Matchable
        {
            get { return true; }
        }

        public bool Movable
        {
            get { return true; }
        }

        public RocketCell(int id)
        {
            m_id = id;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
