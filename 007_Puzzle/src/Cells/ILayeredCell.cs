namespace Puzzle.Cells
{
    /// <summary>
    /// A cell made of layers that go one per hit.
    /// </summary>
    public interface ILayeredCell
    {
        /// <summary>
        /// A new cell with one layer fewer, or null when the last layer went.
        /// </summary>
        ICell DestroyLayer();

        int LayerCounter { get; }
    }
}
