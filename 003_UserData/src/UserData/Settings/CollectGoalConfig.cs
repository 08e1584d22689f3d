/*
 * Two small serializable goal records: one pairs an index into the recipe's jewels with a count,
 * and the other holds only a count.
 */
using System;
using Core.Serialization;


namespace UserData.Settings
{
    [Serializable]
    public class CollectGoalConfig
    {
        public int indexInRecipeJewels{ get; set; }
        public int count{ get; set; }
    }

    [Serializable]
    public class DownJewelGoalConfig
    {
        public int Count { get; set; }
    }
}
