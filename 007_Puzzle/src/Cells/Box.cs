namespace Puzzle.Cells
{
    /// <summary>
    /// A layered blocker that loses a layer when a cell next to it is cleared.
    /// </summary>
    public class Box : LayeredCell
    {
        public const string Name = "BoxJewel";

        public Box(int id, int layers)
            : base(id, layers)
        {
        }

        protected override ICell WithLayers(int layers)
        {
            return new Box(Id, layers);
        }
    }
}
