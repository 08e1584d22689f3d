/*
 * Names the restaurant kinds; only Restaurant1 is declared so far.
 */
namespace GameData.Settings.Enums
{
    public enum RestaurantType
    {
        Restaurant1
    }
}
