namespace Puzzle.Cells
{
    /// <summary>
    /// An item that must fall to the bottom of the board. It moves but never matches.
    /// </summary>
    public class DownJewelCell : ICell
    {
        public const string Name = "DownJewel";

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

        public DownJewelCell(int id)
        {
            m_id = id;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
