namespace Puzzle
{
    /// <summary>
    /// How the engine tunes the spawns of a level: Help adds boosters while the player trails,
    /// Interfere keeps moves away from the goals.
    /// </summary>
    public enum HelpType
    {
        None,
        Help,
        Interfere,
        Match
    }
}
