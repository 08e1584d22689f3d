namespace Puzzle.Cells
{
    /// <summary>
    /// A layered blocker that loses a layer when a cell next to it is cleared.
    /// </summary>
    public class Box : ICell, ILayeredCell
    {
        public const string Name = "BoxJewel";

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

        public Box(int id, int layers)
        {
            m_id = id;
            m_layers = layers;
        }

        public ICell DestroyLayer()
        {
            return m_layers > 1 ? new Box(m_id, m_layers - 1) : null;
        }

        public override string ToString()
        {
            return m_id.ToString();
        }
    }
}
