/*
 * Names three skin kinds, numbered zero to two in declaration order.
 */
namespace GameData.Settings.Enums
{
    public enum SkinType
    {
        Skin1_classic,
        Skin2_gentle,
        Skin3_royal
    }
}
