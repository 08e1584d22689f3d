/*
 * Base settings for purchasable items: links to the previous and next level, a GeneralReward, a
 * description, a price, a bought flag and the level the item becomes available from. The
 * constructor fills in defaults. ToString appends the level links, the price and the bought state
 * to the base text.
 */
using System;
using FullSerializer;
using GameData.Settings;
using Core.Serialization;
using Utility;
using GameData;
using GameData.Progress;

namespace UserData.Settings
{
    /// <summary>
    /// Config of device.
    /// </summary>
    [Serializable]
    public class ItemConfig : Config
    {
        /// <summary>
        /// Id следующего уровня.
        /// </summary>
        public int NextLevelId { get; set; }

        /// <summary>
        /// Id предыдущего уровня.
        /// </summary>
        public int PrevLevelId { get; set; }

        /// <summary>
        /// Получаемая валюта за использование.
        /// </summary>
        /// <value>The reward.</value>
        public GeneralReward Reward { get; set; }

        [ShowInInspector]
        public String Description { get; set; }

        [ShowInInspector]
        public int Price { get; set; }

        [ShowInInspector]
        public bool Bought { get; set; }

        [ShowInInspector]
        public int AvailableFromLevel { get; set; }

        /// <summary>
        /// -1 marks that there is no previous or next level. A new item costs 7, is available from
        /// level 1, and gets its own empty GeneralReward instead of null.
        /// </summary>
        public ItemConfig()
        {
            Description = string.Empty;
            Price = 7;
            NextLevelId = -1;
            PrevLevelId = -1;
            Reward = new GeneralReward();
            AvailableFromLevel = 1;
        }

        /// <summary>
        /// Description, Reward and AvailableFromLevel are left out of this text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + "; Prev=" + PrevLevelId + "; Next=" + NextLevelId + "; Price=" + Price +
                   "; Bought=" + Bought;
        }
    }
}
