namespace Puzzle.Conditions
{
    /// <summary>
    /// The goals of a level. The balance stores them by name.
    /// </summary>
    public enum ConditionType
    {
        Score,
        Turns,
        Collect,
        DownJewel,
        BoxCells,
        ChocolateCells,
        FreezedCells,
        JellyCells,
        UnderJellyCondition,
        VipWinCondition,
        VipFailCondition
    }
}
