namespace Puzzle.Conditions
{
    /// <summary>
    /// Where extra moves came from.
    /// </summary>
    public enum AddMovesType
    {
        Ads,
        Friend,
        Money
    }
}
