namespace Puzzle
{
    /// <summary>
    /// The settings of one level, supplied by the game.
    /// </summary>
    public interface IGameBridge
    {
        IJewelsSettings JewelsSettings { get; }
        IGoalsSettings GoalsSettings { get; }
        IRandomBoxSettings RandomBoxSettings { get; }
        IScoreSettings ScoreSettings { get; }

        int TurnsLimit { get; }
        HelpType HelpType { get; }

        /// <summary>
        /// Start boosters go to the highest rows.
        /// </summary>
        bool BoosterTutorial { get; }

        /// <summary>
        /// The random box is put on the opening board.
        /// </summary>
        bool EggTutorial { get; }

        /// <summary>
        /// Raises TurnsLimit, after a continue.
        /// </summary>
        void AddTurns(int turns);
    }
}
