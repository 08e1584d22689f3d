using System;
using CafeHudItems;
using Tests.Client.Windows;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Cafe
{
    [Collection("Engine")]
    public class FriendInfoTimerTests
    {
        [Fact]
        public void TheFriendTimerCountsDownToTheCooldownAndThenHides()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            FriendInfoTimer timer = Widgets.Add<FriendInfoTimer>();

            // Two seconds of cooldown: the timer is shown now and hides once the cooldown passes.
            timer.Init(new FriendConfig(false) { Cooldown = DateTime.UtcNow.AddSeconds(2) });

            Assert.True(timer.gameObject.activeSelf);
            Widgets.Wait(() => !timer.gameObject.activeSelf);
        }
    }
}
