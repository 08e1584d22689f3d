namespace Puzzle.Steps
{
    /// <summary>
    /// How a game ended: won, lost, or stopped before finishing; AppClose is a session that the
    /// app left open when it closed; None is a game that has not ended yet.
    /// </summary>
    public enum GameResult
    {
        Victory,
        Defeat,
        Interrupt,
        AppClose,
        None
    }
}
