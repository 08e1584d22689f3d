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
        VipFailCondition,

        // Goal kinds the game's screens know and the engine does not play: they only decide what
        // the goal lists show.
        Friend,
        PerfectAvocados,
        Collectible,
        Cocoon,
        CollectRandom,
        SpendCriticals,
        CollectMoney
    }
}
