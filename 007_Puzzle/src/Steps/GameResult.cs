namespace Puzzle.Steps
{
    /// <summary>
    /// How a game ended: won, lost, or stopped before finishing.
    /// </summary>
    public enum GameResult
    {
        Victory,
        Defeat,
        Interrupt
    }
}
