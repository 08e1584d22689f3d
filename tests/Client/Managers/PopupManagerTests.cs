using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
            GameObject camera = new GameObject("camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<DragTarget>();
            // A silent music manager: the popup's button click plays nothing.
            GameObject musicPrefab = EngineHost.RegisterPrefab("test/music", typeof(AudioSource), typeof(MusicManager));
            SetField(musicPrefab.GetComponent<MusicManager>(), typeof(MusicManager), "m_musicPlayer", musicPrefab.GetComponent<AudioSource>());
            SetField(musicPrefab.GetComponent<MusicManager>(), typeof(MusicManager), "m_sfxPlayer", musicPrefab.GetComponent<AudioSource>());
            ((GameObject)UnityEngine.Object.Instantiate(musicPrefab)).GetComponent<MusicManager>().enabled = false;

            // The popup the shipped balance names, as a placeholder at its bundle's path.
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "popups-" + Guid.NewGuid().ToString("N"));
            BalanceWrapper.Reload();
            EngineHost.PersistentDataPath = null;
            string guid = BalanceWrapper.Inst.Settings.General.PopupSettings.NoInternetPopup;
            BundleData data = BundleContainer.Inst.Bundles.First(a => a.Guid == guid);
            Popup prefab = EngineHost.RegisterPrefab(data.Name.Replace("resources/", ""), typeof(Popup)).GetComponent<Popup>();
            SetField(prefab, typeof(Interface.Part), "m_needShadow", false);
            SetField(prefab, typeof(Interface.Part), "m_playApperSound", false);

            PopupResult? result = null;
            Popup popup = PopupManager.Inst.ShowPopup(guid, (sender, r) => result = r);
            Assert.True(PopupManager.Inst.IsPopupVisible(guid));
            Assert.True(PopupManager.Inst.IsShowingPopup);

            popup.HideCancel();
            Assert.Equal(PopupResult.Cancel, result);
            Assert.False(PopupManager.Inst.IsShowingPopup);

            // Shown again: the same instance, and the first callback is not called again.
            result = null;
            Assert.Same(popup, PopupManager.Inst.ShowPopup(guid));
            Assert.Single(PopupManager.Inst.AllPopups);
            popup.HideCancel();
            Assert.Null(result);
        }

        private static void SetField(object target, Type owner, string name, object value)
        {
            owner.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
