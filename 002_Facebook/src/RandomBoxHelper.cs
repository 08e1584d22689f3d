/*
 * Picks random-box rewards from the balance configs according to the player profile.
 * ForceRandombox is true only when a forced real gift is on and no level with a nonzero box chance
 * still owes its egg. GetConfig first filters the box configs by real-gift availability and by
 * which bonuses are unlocked at the current level. It then makes a percent-weighted random pick.
 */
using System;
using System.Linq;
using UnityEngine;
using Core;
using Core.Utility;
using UserData.Settings;
using System.Collections.Generic;
using Random = UnityEngine.Random;

internal class RandomBoxHelper
{
    public static bool ForceRandombox
    {
        get {
            if (ProfileWrapper.Inst.RealGiftsData.ForceRealGift)
            {
                // Looks up the profile entry of every level with a nonzero box chance by its id;
                // any level there without its egg yet blocks forcing.
                var hasEggLevel = BalanceWrapper.Inst.GetConfigs<LevelConfig>().Any(a => a.RandomBoxChance > 0 && !ProfileWrapper.Inst.Levels[a.Id].GotEgg);
                return !hasEggLevel;
            }
            return false;
        }
    }

    public static RandomBoxConfig GetConfig()
    {
        var cfgs = BalanceWrapper.Inst.GetConfigs<RandomBoxConfig>();
        if (ProfileWrapper.Inst.RealGiftsData.ForceRealGift && ProfileWrapper.Inst.Tutorial[TutorialType.EggGained])
        {
            // With a forced real gift after the egg tutorial step, the first coupon config is
            // returned at once; First throws if there is none.
            return cfgs.First(a => a.RealGiftCoupon);
        }

        if (!ProfileWrapper.Inst.RealGiftsData.IsNewRealGiftAvailable(string.Empty))
        {
            cfgs = cfgs.Where(a => !a.RealGiftCoupon);
        }
        var ecfgs = cfgs.ToList();

        // Walks backward so that removing a config does not shift the configs still to be checked.
        for (int i = ecfgs.Count - 1; i >= 0; i--)
        {
            var rb = ecfgs[i];
            for (int j = 0; j < rb.BonusContents.Length; j++)
            {
                // A config is dropped if any bonus it contains, matched to the bonus settings by
                // position j, unlocks above the player's current level index.
                if (rb.BonusContents[j] > 0 && BalanceWrapper.Inst.Settings.General.BonusesSettings.Bonuses[j].AvailableFrom > ProfileWrapper.Inst.Levels.CurrentIndex)
                {
                    ecfgs.Remove(rb);
                    break;
                }
            }
        }

        // The sum is truncated to int and Random.Range excludes its upper bound. With Percent 30,
        // 50 and 20 the draw is 0..99: a draw of 30 still picks the first (30 <= 30), and 40 picks
        // the second (40 <= 80).
        var maxRandomValue = ecfgs.Sum(a => a.Percent);
        var randomValue = Random.Range(0, (int) maxRandomValue);

        float tempMinChance = 0;

        foreach (var cfg in ecfgs)
        {
            if (randomValue <= tempMinChance + cfg.Percent)
            {
                return cfg;
            }

            tempMinChance += cfg.Percent;
        }

        // Fallback uniform pick for when the loop returns nothing, including when the filtered
        // list is empty.
        return ecfgs.Random(new System.Random());
    }
}
