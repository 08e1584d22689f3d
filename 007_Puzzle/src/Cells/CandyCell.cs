namespace Puzzle.Cells
{
    /// <summary>
    /// The colour bomb: it moves but never matches; when destroyed it clears one colour.
    /// </summary>
    public class CandyCell : ICell
    {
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
            get { return true; }
        }

        public CandyCell(int id)
        {
            m_id = id;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
