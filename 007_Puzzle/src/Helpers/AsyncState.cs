namespace Puzzle.Helpers
{
    /// <summary>
    /// The state of a background process: Ending is asked to stop and Off has finished.
    /// </summary>
    public enum AsyncState
    {
        Off,
        Run,
        Ending
    }
}
