/*
 * Two SocialManager tests: a cancelled login ends as Failed with no OnLogin, nobody logged in, no
 * friends and a non-null Me; and the café button shows its login object while logged out.
 */
using System.Reflection;
using Tests.Client.Windows;
using UnityEngine;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class SocialManagerTests
    {
        [Fact]
        public void ACancelledLoginFailsAndLeavesNobodyLoggedIn()
        {
            EngineHost.Reset();
            var social = new GameObject("MainManager").AddComponent<SocialManager>();
            social.Init();
            bool loggedIn = false;
            social.OnLogin += () => loggedIn = true;
            SocialLoginResult? result = null;

            // The callback has already run when Login returns, since result is checked right after
            // with no frames run.
            social.Login(false, r => result = r);

            Assert.Equal(SocialLoginResult.Failed, result);
            Assert.False(loggedIn);
            Assert.False(social.Network.IsLoggedIn);
            Assert.Empty(social.Network.Friends);
            Assert.NotNull(social.Network.Me);
        }

        [Fact]
        public void TheCafeFacebookButtonOffersTheLoginWhileLoggedOut()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Main();
            CafeFacebookButton button = Widgets.Add<CafeFacebookButton>();
            var login = (GameObject)typeof(CafeFacebookButton).GetField("m_button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);

            // One frame lets the button update itself before its m_button object is checked.
            EngineHost.Frame();

            Assert.True(button.gameObject.activeSelf);
            Assert.True(login.activeSelf);
        }
    }
}
