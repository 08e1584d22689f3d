/*
 * Config for a skin, holding a description, RestaurantType, SkinType and AvailableFromStar, each
 * marked ShowInInspector. The constructor sets the defaults: an empty description, Restaurant1,
 * Skin1_classic and AvailableFromStar 1.
 */
using Core.Serialization;
using GameData.Settings.Enums;
using System;
using UserData.Settings;

namespace GameData.Settings.Configs
{
    [Serializable]
    public class SkinConfig : Config
    {
        public SkinConfig()
        {
            AvailableFromStar = 1;
            RestaurantType = RestaurantType.Restaurant1;
            SkinType = SkinType.Skin1_classic;
            Description = string.Empty;
        }

        [ShowInInspector]
        public string Description { get; set; }

        [ShowInInspector]
        public RestaurantType RestaurantType { get; set; }

        [ShowInInspector]
        public SkinType SkinType { get; set; }

        [ShowInInspector]
        public int AvailableFromStar { get; set; }
    }
}
