/*
 * Checks that GetReward credits the current profile's coins, keys and diamonds by the reward's
 * counts and adds only those bonuses that were given a count.
 */
using GameData.Progress;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class GeneralRewardExtensionTests
    {
        [Fact]
        public void RewardCreditsEachCurrencyAndTheBonusesThatHaveACount()
        {
            EngineHost.Reset();
            ProfileWrapper.LoadNew();
            Profile profile = ProfileWrapper.Inst;
            int coins = profile.Wallet[Currency.Coins];
            int keys = profile.Wallet[Currency.Keys];
            int diamonds = profile.Wallet[Currency.Dimonds];
            int hammers = profile.Bonuses[BonusType.HummerBonus].Count;
            int candies = profile.Bonuses[BonusType.CandyBoomb].Count;
            var reward = new GeneralReward();
            reward.CoinsForStar.Count = 30;
            reward.KeysForStar.Count = 2;
            reward.DiamondsForStar.Count = 5;
            // Only the hammer bonus gets a count, 3; the candy bomb keeps its default, and the
            // last assertion checks it is left as it was.
            reward.BonusesForStar.Find(b => b.m_type == BonusType.HummerBonus).m_count = 3;

            // GetReward takes no profile and pays into ProfileWrapper.Inst, which is why the
            // starting values were read from that same profile.
            GeneralRewardExtension.GetReward(reward);

            Assert.Equal(coins + 30, profile.Wallet[Currency.Coins]);
            Assert.Equal(keys + 2, profile.Wallet[Currency.Keys]);
            Assert.Equal(diamonds + 5, profile.Wallet[Currency.Dimonds]);
            Assert.Equal(hammers + 3, profile.Bonuses[BonusType.HummerBonus].Count);
            Assert.Equal(candies, profile.Bonuses[BonusType.CandyBoomb].Count);
        }
    }
}
