/*
 * Two engine tests of the friend card's cooldown timer: one gives a timer a cooldown two seconds
 * ahead and waits for it to hide itself, the other puts the embedded friend on a one-minute
 * cooldown and checks that setting up the card does not raise its click event.
 */
using System;
using System.Linq;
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

            timer.Init(new FriendConfig(false) { Cooldown = DateTime.UtcNow.AddSeconds(2) });

            // Right after Init the timer is still shown, because the cooldown lies two seconds in
            // the future.
            Assert.True(timer.gameObject.activeSelf);
            Widgets.Wait(() => !timer.gameObject.activeSelf);
        }

        [Fact]
        public void AFriendOnCooldownIsNotPreselected()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            ProfileWrapper.Inst.Tutorial.FriendChoiseLevel = 0;
            FriendConfig chef = ProfileWrapper.Inst.Friends.All.First(f => f.Embedded);
            chef.Cooldown = DateTime.UtcNow.AddMinutes(1);
            FriendInfo card = Widgets.Add<FriendInfo>();
            // As in the card's prefab, the timer is hidden until a cooldown shows it.
            card.GetComponentInChildren<FriendInfoTimer>().gameObject.SetActive(false);
            bool clicked = false;
            card.OnFriendClick += (friend, avatar) => clicked = true;

            card.Init(chef, 1, true);

            // clicked must stay false: Init is given the only embedded friend while its cooldown
            // is still running, and must not raise OnFriendClick for it.
            Assert.False(clicked);
        }
    }
}
