namespace Puzzle.Cells
{
    /// <summary>
    /// The random box (egg): layered like a box; opening it gives the player its content.
    /// </summary>
    public class RandomBoxCell : LayeredCell
    {
        public RandomBoxCell(int id, int layers)
            : base(id, layers)
        {
        }

        protected override ICell WithLayers(int layers)
        {
            return new RandomBoxCell(Id, layers);
        }
    }
}
