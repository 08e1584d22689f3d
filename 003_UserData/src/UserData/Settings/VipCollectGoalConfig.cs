/*
 * VIP collect goal: a list of indexes into the recipe's jewels and a required count. It starts as
 * an empty list and a count of 0.
 */
using GameData.Settings;
using System;
using Core.Serialization;
using System.Collections.Generic;


namespace UserData.Settings
{
    [Serializable]
    public class VipCollectGoalConfig
    {
        public List<int> indexesInRecipeJewels { get; set; }

        public int count { get; set; }

        public VipCollectGoalConfig()
        {

            indexesInRecipeJewels = new List<int>();
            count = 0;
        }
    }
}
