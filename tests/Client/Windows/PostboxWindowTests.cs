using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Types;
using Network.Puzzle.Packets;
using Network.Puzzle.Packets.Gifts;
using PuzzleServer;
using Tests.Network;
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
            main.SocialManager.Network.LogIn(new List<User> { new User { Id = "me" }, new User { Id = "ann" } });
            // The café HUD's postbox button, the postbox with its message row and the received-life window.
            PostboxWindow postbox = Widgets.Bundle<PostboxWindow>("ui/windows/PostboxWindow");
            PostboxWindowMessageElement row = Widgets.Prefab<PostboxWindowMessageElement>("test/message");
            Widgets.Set(row, typeof(PostboxWindowMessageElement), "m_friendAvatars",
                Enumerable.Range(0, 5).Select(i => Widgets.Prefab<Image>("test/avatar" + i)).ToList());
            Widgets.Set(postbox, typeof(PostboxWindow), "m_messagePrefab", row.gameObject);
            using (var ann = new TestClient(m_server.Port))
            {
                ann.Ask<EmptyServerPacket>(new SendItemRequest { Platform = PlatformType.Facebook, From = "ann", To = new[] { "me" }, Type = "Life", Message = "" });
            }
            int lives = ProfileWrapper.Inst.Lives.CurrectNumber;

            // Fetched twice, as a profile upload fetches again: the life is listed once.
            ClientManager.Inst.UpdateItemList();
            ClientManager.Inst.UpdateItemList();
            Run(Idle);
            Assert.Single(ClientManager.Inst.Items);
            Interface.Inst.PostboxWindow.Show();
            Run(() => Object.FindObjectOfType<PostboxWindowMessageElement>() != null);
            Object.FindObjectOfType<PostboxWindowMessageElement>().OkButtonClick();

            Assert.Equal(lives + 1, ProfileWrapper.Inst.Lives.CurrectNumber);
            Assert.Empty(ClientManager.Inst.Items);
            Run(() => m_server.Storage.Items.Count == 0);
        }

        /// <summary>
        /// The client's calls run one at a time: none is queued or running.
        /// </summary>
        private static bool Idle()
        {
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            return !(bool)typeof(ClientManager).GetField("m_inProgress", Private).GetValue(ClientManager.Inst)
                && ((IList)typeof(ClientManager).GetField("m_calls", Private).GetValue(ClientManager.Inst)).Count == 0;
        }

        private static void Run(Func<bool> done)
        {
            EngineHost.RunFrames(600, () =>
            {
                Thread.Sleep(5);
                return done();
            });
            Assert.True(done());
        }
    }
}
