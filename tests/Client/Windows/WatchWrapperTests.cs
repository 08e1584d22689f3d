using System.Linq;
using UnityEngine;
using Xunit;
using static GameData.Progress.Wear;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class WatchWrapperTests
    {
        [Fact]
        public void AWatchMessageAddsItsPrizeFromTheBoughtCashbox()
        {
            EngineHost.Reset();
            ProfileWrapper.LoadNew();
            WatchWrapper watch = new GameObject("watch").AddComponent<WatchWrapper>();
            // One frame lets the component start before the message arrives.
            EngineHost.Frame();

            // The cash entry adds its count of 7 to the cashbox. The voice entry adds
            // WatchVoiceCount coins to the voice device.
            watch.MessageFromWatch("[{\"cash\":{\"count\":7,\"time\":1000}},{\"voice\":true}]");

            Assert.Equal(7, ProfileWrapper.Inst.Wear[Device.Cashbox, PrizeType.Coins].Sum(p => p.Count));
            Assert.Equal(BalanceWrapper.Inst.Settings.General.WatchVoiceCount,
                ProfileWrapper.Inst.Wear[Device.Voice, PrizeType.Coins].Sum(p => p.Count));
        }
    }
}
