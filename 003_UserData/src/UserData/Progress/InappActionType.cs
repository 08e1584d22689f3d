/*
 * Names in-app action kinds; None is zero, so it is the default.
 */
namespace UserData.Progress
{
    public enum InappActionType
    {
        None,
        FirstPurchase,
        OneTimeEveryInappBonus,
        RealGift,
        SpecialOffer,
        SpecialOffer2,
    }
}
