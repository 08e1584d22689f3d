using System;
using System.Collections.Generic;
using UserData.Progress;
using UserData.Settings;
using Random = System.Random;
using System.Linq;

namespace GameData.Progress
{
    public class BoosterGoal : Goal
    {
        protected override void Init(List<Goal> except, Visitor visitor, Balance balance, Random rnd)
        {
            List<BoosterConfig> boosterList = balance.GetConfigs<BoosterConfig>().ToList();

            // Starts at a random booster and steps forward with wraparound to the first booster
            // not already used as a goal. If every booster is already used, the loop never ends.
            int type = rnd.Next(0, boosterList.Count);

            while (except.Find(g => g.Type == boosterList[type].Id) != null)
                {
                    type++;
                    if (type == boosterList.Count)
                    {
                        type = 0;
                    }
                }

            Type = boosterList[type].Id;
            Config = boosterList[type];
        }
    }
}
