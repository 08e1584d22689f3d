namespace Puzzle.Cells
{
    /// <summary>
    /// The random box (egg): layered like a box; opening it gives the player its content.
    /// </summary>
    public class RandomBoxCell : ICell, ILayeredCell
    {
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

        public RandomBoxCell(int id, int layers)
        {
            m_id = id;
            m_layers = layers;
        }

        public ICell DestroyLayer()
        {
            return m_layers > 1 ? new RandomBoxCell(m_id, m_layers - 1) : null;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
