/*
 * Checks that with no ad video after AdWrapper.Init, clicking the AdWindow gives no result, no
 * coins and no counted view.
 */
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Cafe
{
    [Collection("Engine")]
    public class RewardedVideoTests
    {
        [Fact]
        public void VisitorVideoFindsNoAdAndPaysNothing()
        {
            EngineHost.Reset();
            ProfileWrapper.LoadNew();
            int coins = ProfileWrapper.Inst.Wallet[Currency.Coins];
            AdWrapper.Init();
            AdWindow window = new GameObject("AdWindow", typeof(Canvas)).AddComponent<AdWindow>();
            bool? result = null;
            window.OnResult += viewed => result = viewed;

            Assert.False(AdWrapper.HasVideo());
            window.ShowAdClick();
            // Thirty frames pass so that a late OnResult would have had time to arrive; result
            // still null means it was never raised.
            EngineHost.RunFrames(30);

            Assert.Null(result);
            Assert.Equal(coins, ProfileWrapper.Inst.Wallet[Currency.Coins]);
            Assert.Equal(0, ProfileWrapper.Inst.AdViewsData.ViewsToday());
        }
    }
}
