/*
 * Starts a server for each test instance and stops it in Dispose, then walks the profile conflict:
 * the server holds a newer save for account 7 from another device, ClientManager.Initialize finds
 * it, the conflict window appears, and choosing replace loads that save and raises
 * OnPostReplaceProfile.
 */
using System;
using Core.Serialization;
using GameData.Progress;
using PuzzleServer;
using Tests.Client.Windows;
using UnityEngine;
using UserData.Settings;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class ClientManagerTests : IDisposable
    {
        private readonly Server m_server = Program.Start(0);

        public void Dispose()
        {
            m_server.Stop();
        }

        [Fact]
        public void ALoginWithASaveOlderThanAnotherDevicesOffersThatProfile()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Scene();
            MainManager main = Widgets.Main(m_server.Port);
            Widgets.Bundle<SystemUI>("ui/SystemUI");
            // The account's save from a tablet, an hour newer than this phone's.
            Profile tablet = Profile.Load(null, BalanceWrapper.Inst, null, true);
            tablet.Wallet[Currency.Coins] = 777;
            // LastSave is an hour ahead of now, so the server copy is the newer one; its 777 coins
            // let the later wait tell that the replace has happened.
            m_server.Storage.Accounts.Add(7, new Storage.Account { Id = 7, Profile = Serializer.Serialize(tablet, true), DeviceId = "tablet", DeviceName = "Tablet", LastSave = DateTime.Now.AddHours(1) });
            ProfileWrapper.Inst.Id = 7;
            bool replaced = false;
            Action onReplaced = () => replaced = true;
            ProfileWrapper.OnPostReplaceProfile += onReplaced;

            main.StartCoroutine(ClientManager.Inst.Initialize(ProfileWrapper.Inst, DateTime.Now, false));
            Widgets.Wait(() => Object.FindObjectOfType<ProfileConflictWindow>() != null);
            Object.FindObjectOfType<ProfileConflictWindow>().ReplaceClick();

            Widgets.Wait(() => ProfileWrapper.Inst.Wallet[Currency.Coins] == 777);
            // The handler is removed before asserting because OnPostReplaceProfile is static and
            // would otherwise stay attached into later tests.
            ProfileWrapper.OnPostReplaceProfile -= onReplaced;
            Assert.True(replaced);
        }
    }
}
