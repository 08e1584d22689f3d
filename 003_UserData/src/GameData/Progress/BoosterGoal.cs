/*
 * Picks a random booster config for a goal, skipping boosters that an existing goal already
 * targets, then stores its Id and config.
 */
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

            int index = rnd.Next(0, boosterList.Count);

            // Walks forward from the random index, wrapping to 0 after the last entry, until an Id
            // unused by except is found; with 4 boosters and a start of 3, the next try is 0.
            while (except.Find(g => g.Type == boosterList[index].Id) != null)
                {
                    index++;
                    if (index == boosterList.Count)
                    {
                        index = 0;
                    }
                }

            Type = boosterList[index].Id;
            Config = boosterList[index];
        }
    }
}
