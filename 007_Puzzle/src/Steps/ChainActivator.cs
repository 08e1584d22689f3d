namespace Puzzle.Steps
{
    /// <summary>
    /// Defines user action that generates the chain.
    /// </summary>
    public enum ChainActivator
    {
        /// <summary>
        /// Chain triggered by starting a game.
        /// </summary>
        Start,
        /// <summary>
        /// Chain triggered by pushing up button
        /// </summary>
        Force,
        /// <summary>
        /// Changing a puzzle's position.
        /// </summary>
        Move,
        /// <summary>
        /// Any other cause.
        /// </summary>
        Other,
        /// <summary>
        /// Chain interrupted
        /// </summary>
        Interrupt
    }
}
