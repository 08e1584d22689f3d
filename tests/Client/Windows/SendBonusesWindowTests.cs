using System.Collections.Generic;
using Facebook.Unity;
using GameData.Progress;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class SendBonusesWindowTests
    {
        [Fact]
        public void LivesGoToFriendsBelowTheUnlockLevelAndMovesToTheOthers()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Scene();
            MainManager main = Widgets.Main();
            BalanceWrapper.Inst.Settings.General.BonusesSettings.Bonuses.Add(
                new BonusSettings { BonusType = BonusType.PlusNFriendSteps, AvailableFrom = 2 });
            Profile profile = ProfileWrapper.Inst;
            // The preview is a snapshot. "low" is taken before level 2 opens and "high" after.
            var low = new ProfilePreview(profile);
            profile.Levels.Open(2);
            var high = new ProfilePreview(profile);
            profile.Friends.AddOrUpdateFriend(new FriendConfig(false) { DbId = 1, NetworkId = "ann", Profile = low }, "Ann");
            profile.Friends.AddOrUpdateFriend(new FriendConfig(false) { DbId = 2, NetworkId = "bob", Profile = high }, "Bob");
            main.SocialManager.Network.LogIn(new List<User> { new User { Id = "me" }, new User { Id = "ann" }, new User { Id = "bob" } });
            SendBonusesWindow window = Widgets.Add<SendBonusesWindow>();
            // One element for each friend.
            Widgets.Set(window, typeof(SendBonusesWindow), "m_elements", new List<SendBonusesWindowUserElement>
            {
                Widgets.Add<SendBonusesWindowUserElement>(), Widgets.Add<SendBonusesWindowUserElement>()
            });
            // Earlier requests are cleared, so the count below covers only this send.
            FB.AppRequests.Clear();

            window.Init(SocialItemType.AddMoves);
            window.Show();
            window.SendButtonClick();
            EngineHost.RunFrames(60, () => !window.IsShown);

            // There is one request per friend. AddMoves goes only to bob, whose preview has
            // reached level 2. Ann is below that level and gets a Life instead.
            Assert.Equal(2, FB.AppRequests.Count);
            Assert.Contains(FB.AppRequests, r => r.Data == "AddMoves" && r.To.Count == 1 && r.To[0] == "bob");
            Assert.Contains(FB.AppRequests, r => r.Data == "Life" && r.To.Count == 1 && r.To[0] == "ann");
            Assert.False(window.IsShown);
        }
    }
}
