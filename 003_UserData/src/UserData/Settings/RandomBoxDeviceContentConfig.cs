/*
 * Random-box device contents for one level: a list of entries, each giving a content type name and
 * a count along with chance-coefficient and percent tables. Each entry's two dictionaries are
 * pre-filled with a zero for every BubbleGumChanceCoefType value, so a lookup by any defined key
 * finds a value.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Utility;
using GameData.Progress;

namespace UserData.Settings
{
    [Serializable]
    public class RandomBoxDeviceContentConfig : Config, ICloneable
    {
        [ShowInInspector]
        public int Level { get; set; }

        public List<RandomBoxDeviceContentConfigValue> Contents { get; set; }

        public RandomBoxDeviceContentConfig()
        {
            Contents = new List<RandomBoxDeviceContentConfigValue>();
        }

        #region ICloneable implementation

        /// <summary>
        /// This is a shallow copy. The clone shares the Contents list and its entries with the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }

    [Serializable]
    public class RandomBoxDeviceContentConfigValue
    {
        public String ContentType { get; set; }
        public int ContentCount { get; set; }
        public Dictionary<BubbleGumChanceCoefType, float> ChanceCoefs { get; set; }
        public Dictionary<BubbleGumChanceCoefType, float> Percents { get; set; }

        public RandomBoxDeviceContentConfigValue()
        {
            ChanceCoefs = new Dictionary<BubbleGumChanceCoefType, float>();
            Percents = new Dictionary<BubbleGumChanceCoefType, float>();
            // For example, with three enum values each dictionary starts with three entries, all
            // set to 0.
            foreach (BubbleGumChanceCoefType type in Enum.GetValues(typeof(BubbleGumChanceCoefType)))
            {
                ChanceCoefs.Add(type, 0);
                Percents.Add(type, 0);
            }
        }
    }
}
