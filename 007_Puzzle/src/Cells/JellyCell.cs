namespace Puzzle.Cells
{
    /// <summary>
    /// Jelly under a cell, kept in CellGrid.JellyLayer. It loses a layer when the cell above it is
    /// cleared.
    /// </summary>
    public class JellyCell : ICell, ILayeredCell
    {
        public const string Name = "Jelly";

        private readonly int m_id;
        private readonly int m_layers;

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

        public int LayerCounter
        {
            get { return m_layers; }
        }

        public JellyCell(int id, int layers)
        {
            m_id = id;
            m_layers = layers;
        }

        public ICell DestroyLayer()
        {
            return m_layers > 1 ? new JellyCell(m_id, m_layers - 1) : null;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
