namespace Puzzle.Cells
{
    /// <summary>
    /// Ice over a jewel or booster. It takes the Id of what it holds, so the frozen jewel still
    /// matches, but it cannot move. Unfreezed is what is left once the last layer goes.
    /// </summary>
    public class FreezedCell : ICell, ILayeredCell
    {
        public const string Name = "Ice";

        private readonly ICell m_inner;
        private readonly int m_layers;

        public int Id
        {
            get { return m_inner.Id; }
        }

        public bool Matchable
        {
            get { return m_inner.Matchable; }
        }

        public bool Movable
        {
            get { return false; }
        }

        public ICell Unfreezed
        {
            get { return m_inner; }
        }

        public int LayerCounter
        {
            get { return m_layers; }
        }

        public FreezedCell(ICell inner, int layers)
        {
            m_inner = inner;
            m_layers = layers;
        }

        public ICell DestroyLayer()
        {
            return m_layers > 1 ? new FreezedCell(m_inner, m_layers - 1) : null;
        }

        public override string ToString()
        {
            return m_inner.ToString();
        }
    }
}
