/*
 * Run-state values of a game: None, Run and End.
 */
namespace Puzzle
{
    public enum GameState
    {
        None,
        Run,
        End
    }
}
