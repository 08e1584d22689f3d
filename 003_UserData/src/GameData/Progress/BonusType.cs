/*
 * Lists the bonus kinds, numbered from zero in declaration order.
 */
namespace GameData.Progress
{
    public enum BonusType
    {
        OneTypeKiller,
        PlusNFriendSteps,
        HummerBonus,
        ReplaceBonus,
        DestroyRandomJewels,
        CandyBoomb
    }
}
