/*
 * Groups the player's settings: the Stars list, the RecipeOder and ItemOder id lists, general
 * settings and platform settings.
 */
using System.Collections.Generic;

namespace GameData.Settings
{
    using UserData.Settings;
    using UserData.Progress;

    /// <summary>
    /// Объект содержащий настойки игрока
    /// </summary>
    public class Settings
    {
        public List<Star> Stars { get; set; }

        public List<int> RecipeOder { get; set; }

        public List<int> ItemOder { get; set; }

        public GeneralSettings General { get; set; }

        public PlatformSettings Platforms { get; set; }

        /// <summary>
        /// Every list and sub-object is created here, so a new Settings has no null members.
        /// </summary>
        public Settings()
        {
            Stars = new List<Star>();
            RecipeOder = new List<int>();
            ItemOder = new List<int>();
            General = new GeneralSettings();
            Platforms = new PlatformSettings();
        }
    }
}
