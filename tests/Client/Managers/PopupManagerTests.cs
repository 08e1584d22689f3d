/*
 * Loads the shipped balance, finds the bundle named by its no-internet popup guid, registers a
 * placeholder Popup at that path, and checks that PopupManager shows it, reports it visible,
 * passes Cancel to the callback on hide, and on a second show reuses the same instance without
 * calling the first callback.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Client.Windows;
using UnityEngine;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class PopupManagerTests
    {
        [Fact]
        public void ShowsAPopupByGuidOnceAndHandsTheResultToOnHide()
        {
            EngineHost.Reset();
            Widgets.Scene();
            Widgets.Main();

            // The popup the shipped balance names, as a placeholder at its bundle's path.
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "popups-" + Guid.NewGuid().ToString("N"));
            // The empty temp folder is in place only for this Reload, so no saved balance is found
            // and the shipped one is read.
            BalanceWrapper.Reload();
            EngineHost.PersistentDataPath = null;
            string guid = BalanceWrapper.Inst.Settings.General.PopupSettings.NoInternetPopup;
            BundleData data = BundleContainer.Inst.Bundles.First(a => a.Guid == guid);
            Widgets.Bundle<Popup>(data.Name.Replace("resources/", ""));

            PopupResult? result = null;
            Popup popup = PopupManager.Inst.ShowPopup(guid, (sender, r) => result = r);
            Assert.True(PopupManager.Inst.IsPopupVisible(guid));
            Assert.True(PopupManager.Inst.IsShowingPopup);

            popup.HideCancel();
            // Hiding can take several frames, so up to 60 are run until IsShown turns false.
            EngineHost.RunFrames(60, () => !popup.IsShown);
            Assert.Equal(PopupResult.Cancel, result);
            Assert.False(PopupManager.Inst.IsShowingPopup);

            // Shown again: the same instance, and the first callback is not called again.
            result = null;
            Assert.Same(popup, PopupManager.Inst.ShowPopup(guid));
            Assert.Single(PopupManager.Inst.AllPopups);
            popup.HideCancel();
            EngineHost.RunFrames(60, () => !popup.IsShown);
            Assert.Null(result);
        }
    }
}
