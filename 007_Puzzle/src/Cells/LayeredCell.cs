namespace Puzzle.Cells
{
    /// <summary>
    /// A blocker of layers that neither matches nor moves; the subclass makes its copy with fewer
    /// layers.
    /// </summary>
    public abstract class LayeredCell : SimpleCell, ILayeredCell
    {
        private readonly int m_layers;

        public int LayerCounter { get { return m_layers; } }

        protected LayeredCell(int id, int layers)
            : base(id, false, false)
        {
            m_layers = layers;
        }

        public ICell DestroyLayer()
        {
            return m_layers > 1 ? WithLayers(m_layers - 1) : null;
        }

        /// <summary>
        /// The same cell with the given number of layers.
        /// </summary>
        protected abstract ICell WithLayers(int layers);
    }
}
