namespace Puzzle.Cells
{
    /// <summary>
    /// A hole in the board. Its Id is neither free nor a colour, so nothing matches or falls into
    /// it.
    /// </summary>
    public class VoidCell : ICell
    {
        public int Id
        {
            get { return -2; }
        }

        public bool Matchable
        {
            get { return false; }
        }

        public bool Movable
        {
            get { return false; }
        }

        public override string ToString()
        {
            return "X";
        }
    }
}
