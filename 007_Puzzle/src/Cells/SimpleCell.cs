namespace Puzzle.Cells
{
    /// <summary>
    /// A cell with its own Id whose type fixes Matchable and Movable. It prints as its Id.
    /// </summary>
    public abstract class SimpleCell : ICell
    {
        private readonly int m_id;
        private readonly bool m_matchable;
        private readonly bool m_movable;

        public int Id { get { return m_id; } }

        public bool Matchable { get { return m_matchable; } }

        public bool Movable { get { return m_movable; } }

        protected SimpleCell(int id, bool matchable, bool movable)
        {
            m_id = id;
            m_matchable = matchable;
            m_movable = movable;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
