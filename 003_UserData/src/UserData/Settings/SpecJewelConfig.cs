/*
 * Empty marker subclasses of special jewel and booster configs; each type only distinguishes its
 * config kind in the balance config list, where GetConfigs filters by type.
 */
using System;

namespace UserData.Settings
{
    public class BoxJewelConfig : SpecJewelConfig
    {
    }

    public class CandyConfig : SpecJewelConfig
    {
    }

    public class ChocolateConfig : SpecJewelConfig
    {
    }

    [Serializable]
    public class DownJewelTargetConfig : SpecJewelConfig
    {
    }

    [Serializable]
    public class IceConfig : SpecJewelConfig
    {
    }

    [Serializable]
    public class JellyConfig : SpecJewelConfig
    {
    }

    public class RocketConfig : SpecJewelConfig
    {
    }

    [Serializable]
    public class SpecBoosterConfig : BoosterConfig
    {
        /// <summary>
        /// The two special booster variants.
        /// </summary>
        public enum SpecBoosterType
        {
            BigBoom,
            BigCandy
        }
    }
}
