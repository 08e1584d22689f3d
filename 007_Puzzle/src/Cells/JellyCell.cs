namespace Puzzle.Cells
{
    /// <summary>
    /// Jelly under a cell, kept in CellGrid.JellyLayer. It loses a layer when the cell above it is
    /// cleared.
    /// </summary>
    public class JellyCell : LayeredCell
    {
        public const string Name = "Jelly";

        public JellyCell(int id, int layers)
            : base(id, layers)
        {
        }

        protected override ICell WithLayers(int layers)
        {
            return new JellyCell(Id, layers);
        }
    }
}
