/*
 * Recipe settings: text identifiers for the game, level, description and photo, device-unlock
 * data, a learned flag, a like count, and lists of jewel and level ids. The constructor gives both
 * lists empty instances, ToString appends the learned state, and Clone makes a shallow copy.
 */
using System;
using FullSerializer;
using GameData.Settings;
using System.Collections.Generic;
using Core;
using Core.Serialization;
using UserData.Settings;
using Utility;

namespace UserData.Settings
{
    [Serializable]
    public class RecipeConfig : Config, ICloneable
    {
        public String GameGuid { get; set; }

        public String LevelGuid { get; set; }

        public String RecipeDescriptionGuid { get; set; }

        public String PhotoGuid { get; set; }

        [ShowInInspector]
        public bool IsDeviceRecipe { get; set; }

        [ShowInInspector]
        public int DeviceIdToUnlock { get; set; }

        [ShowInInspector]
        public bool Learned { get; set; }

        [ShowInInspector]
        public int LikesCount { get; set; }

        public List<int> Jewels { get; set; }

        public List<int> Levels { get; set; }

        /// <summary>
        /// The Obsolete attribute has its error flag set to true, so any code that names this
        /// property fails to compile. It still defaults to an empty string.
        /// </summary>
        [Obsolete("Use Settings.Platforms.Urls insted", true)]
        public string FbImageUrl { get; set; } = "";

        public RecipeConfig()
        {
            Jewels = new List<int>();
            Levels = new List<int>();
        }

        public override string ToString()
        {
            return base.ToString() + "; Learned=" + Learned;
        }

        /// <summary>
        /// The clone shares the Jewels and Levels lists with the original, so adding an id through
        /// one shows in both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
