namespace Puzzle
{
    /// <summary>
    /// One cell of the board. Cells never change in place: grids share them by reference, so every
    /// change gives a new cell. Id -1 marks a free cell.
    /// </summary>
    public interface ICell
    {
        int Id { get; }
        bool Matchable { get; }
        bool Movable { get; }
    }
}
