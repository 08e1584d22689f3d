using System.Collections.Generic;
using Tests.Client.Cafe;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class InviteWindowTabTests
    {
        [Fact]
        public void SelectAllAfterUnselectingAllSelectsEveryFriendShown()
        {
            EngineHost.Reset();
            InviteWindowTab tab = Widgets.Add<InviteWindowTab>();
            Widgets.Set(tab, typeof(InviteWindowTab), "m_prefab", Widgets.Prefab<InviteWindowUserElement>("test/user").gameObject);
            CafeScene.Add(tab.GetComponentInChildren<Button>().transform, "button_body", typeof(Image));
            tab.ClearSelected();
            tab.Init(SocialItemType.Life, new List<User> { new User { Id = "ann" }, new User { Id = "bob" } });
            List<User> asked = null;
            tab.OnAskButtonClick += users => asked = users;

            tab.SelectAll(true);
            tab.SelectAll(false);
            tab.SelectAll(true);
            tab.AskbuttonClick();

            Assert.Equal(2, asked.Count);
        }
    }
}
