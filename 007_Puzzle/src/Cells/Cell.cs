namespace Puzzle.Cells
{
    /// <summary>
    /// A plain jewel of one colour. Empty (Id -1) is the free cell: it neither matches nor moves.
    /// </summary>
    public class Cell : ICell
    {
        private static readonly ICell s_empty = new Cell(-1);
        public static ICell Empty
        {
            get { return s_empty; }
        }

        private readonly int m_id;
        public int Id
        {
            get { return m_id; }
        }

        public bool Matchable
        {
            get { return m_id != -1; }
        }

        public bool Movable
        {
            get { return m_id != -1; }
        }

        public Cell(int id)
        {
            m_id = id;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
