/*
 * StartAnalytics builds the analytics object for a new profile on a GameObject named MainManager
 * and is shared with other analytics tests; the test here clears the recorded event lists, calls
 * RewardGain once, and reads back what each platform's list holds.
 */
using System.Linq;
using System.Reflection;
using DevToDev;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class PuzzleAnalyticsManagerTests
    {
        /// <summary>
        /// The MainManager object's analytics as MainManager starts them online; the scene gives
        /// AnalyticsManager its Google Analytics prefab.
        /// </summary>
        public static PuzzleAnalyticsManager StartAnalytics()
        {
            EngineHost.Reset();
            ProfileWrapper.LoadNew();
            var puzzleAnalytics = new GameObject("MainManager").AddComponent<PuzzleAnalyticsManager>();
            // The private prefab field is set by reflection before Init runs; the AnalyticsManager
            // is taken from the same object through GetComponent.
            typeof(AnalyticsManager).GetField("m_googleAnaliticsPrefab", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(puzzleAnalytics.GetComponent<AnalyticsManager>(), EngineHost.RegisterPrefab("GoogleAnalytics"));
            puzzleAnalytics.Init();
            return puzzleAnalytics;
        }

        [Fact]
        public void RewardGainReachesThePlatformsUnderTheItemKeys()
        {
            PuzzleAnalyticsManager analytics = StartAnalytics();
            // The lists are cleared after Init so that any events sent during startup cannot break
            // the Single lookups below.
            Analytics.Events.Clear();
            MixpanelWrapper.Events.Clear();
            int coins = ProfileWrapper.Inst.Wallet[Currency.Coins];

            analytics.RewardGain("Coins", "Currency", 5, "Cake");

            // The custom event is recorded with its name at Value[0] and a CustomEventParams at
            // Value[1], whose Params carry item, type, amount, reason and coin balance.
            var devToDev = ((CustomEventParams)Analytics.Events.Single(e => e.Key == "CustomEvent" && (string)e.Value[0] == "rewardGain").Value[1]).Params;
            Assert.Equal("Coins", devToDev["itemID"]);
            Assert.Equal("Currency", devToDev["itemType"]);
            Assert.Equal(5, devToDev["amount"]);
            Assert.Equal("Cake", devToDev["rewardReason"]);
            Assert.Equal(coins, devToDev["coinsBalance"]);
            Assert.Contains(Analytics.Events, e => e.Key == "CurrencyAccrual" && (int)e.Value[0] == 5 && (string)e.Value[1] == "Coins");
            Assert.Equal("Cake", MixpanelWrapper.Events.Single(e => e.Key == "rewardGain").Value["rewardReason"]);
            // Both reported balances equal the value read before the call, so the 5 coins named in
            // the reward are not added to what is reported.
            Assert.Equal(coins, MixpanelWrapper.PeopleProperties["Coins Balance"]);
        }
    }
}
