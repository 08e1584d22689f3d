using System;
using System.Collections.Generic;
using System.Linq;
using PuzzleServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class PostboxWindowTests : IDisposable
    {
        private readonly Server m_server = Program.Start(0);

        public void Dispose()
        {
            m_server.Stop();
        }

        [Fact]
        public void ALifeFromAFriendAddsALifeAndIsDeletedOnTheServer()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Scene();
            MainManager main = Widgets.Main(m_server.Port);
            // The postbox with its message row; the received-life window comes with the bundles.
            PostboxWindow postbox = Widgets.Bundle<PostboxWindow>("ui/windows/PostboxWindow");
            PostboxWindowMessageElement row = Widgets.Prefab<PostboxWindowMessageElement>("test/message");
            Widgets.Set(row, typeof(PostboxWindowMessageElement), "m_friendAvatars",
                Enumerable.Range(0, 5).Select(i => Widgets.Prefab<Image>("test/avatar" + i)).ToList());
            Widgets.Set(postbox, typeof(PostboxWindow), "m_messagePrefab", row.gameObject);
            // Ann sends a life from her game, twice.
            main.SocialManager.Network.LogIn(new List<User> { new User { Id = "ann" }, new User { Id = "me" } });
            ClientManager.Inst.SendItem(SocialItemType.Life, "", new[] { "me" });
            ClientManager.Inst.SendItem(SocialItemType.Life, "", new[] { "me" });
            Widgets.Wait(Widgets.ClientIdle);
            main.SocialManager.Network.LogIn(new List<User> { new User { Id = "me" }, new User { Id = "ann" } });
            int lives = ProfileWrapper.Inst.Lives.CurrectNumber;

            // Fetched twice, as a profile upload fetches again: one life is listed once, and the
            // second one from the same friend is deleted on the server.
            ClientManager.Inst.UpdateItemList();
            ClientManager.Inst.UpdateItemList();
            Widgets.Wait(Widgets.ClientIdle);
            Assert.Single(ClientManager.Inst.Items);
            Assert.Single(m_server.Storage.Items);
            Interface.Inst.PostboxWindow.Show();
            Widgets.Wait(() => Object.FindObjectOfType<PostboxWindowMessageElement>() != null);
            Object.FindObjectOfType<PostboxWindowMessageElement>().OkButtonClick();

            Assert.Equal(lives + 1, ProfileWrapper.Inst.Lives.CurrectNumber);
            Assert.Empty(ClientManager.Inst.Items);
            Widgets.Wait(() => m_server.Storage.Items.Count == 0);
        }
    }
}
