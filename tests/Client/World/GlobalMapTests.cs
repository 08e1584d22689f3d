using System;
using System.IO;
using System.Linq;
using Tests.Client.Cafe;
using Tests.Client.Windows;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;
using World;
using Xunit;

namespace Tests.Client.World
{
    [Collection("Engine")]
    public class GlobalMapTests : IDisposable
    {
        public void Dispose()
        {
            // The default balance is restored after each test, because the map tests change the
            // shared one.
            CafeScene.DefaultBalance();
        }

        /// <summary>
        /// The map scene's objects that GlobalMap finds by name, with four cafés.
        /// </summary>
        private static GlobalMap BuildMap()
        {
            var root = new GameObject("Global");
            // GlobalMap looks these objects up by path. Each of cafés 1 to 4 needs its button,
            // shadow, star and locker.
            for (int i = 1; i <= 4; i++)
            {
                string cafe = "GLOBAL_MAP/CAFE_" + i;
                CafeScene.Add(root.transform, cafe + "/BTN", typeof(Button));
                CafeScene.Add(root.transform, cafe + "/SHADOW", typeof(Image));
                CafeScene.Add(root.transform, cafe + "/GRID/STAR", typeof(Image));
                CafeScene.Add(root.transform, cafe + "/locker");
            }
            foreach (string button in new[] { "BUY", "BUY_1", "BUY_2" })
            {
                CafeScene.Add(root.transform, "SHOP/" + button, typeof(Button));
            }
            CafeScene.Add(root.transform, "Main Camera", typeof(Camera), typeof(AutomaticDrag));
            // With a null parent the HUD label sits at the scene root, outside "Global".
            CafeScene.Add(null, "Canvas (1)/HUD/back_progress/LBL", typeof(Text));

            Widgets.Add<MusicManager>();

            GlobalMap map = root.AddComponent<GlobalMap>();
            // The unlock window goes into the private field rather than being found by name.
            CafeScene.SetField(map, "m_unlockWindow", CafeScene.Add(root.transform, "UNLOCK", typeof(UnlockWindow)).GetComponent<UnlockWindow>());
            // One frame lets GlobalMap start and find its objects.
            EngineHost.Frame();
            return map;
        }

        [Fact]
        public void MapStateSavesAndLoads()
        {
            global::World.Cafe first = CafeScene.NewMap();
            GlobalStatus saved = GlobalStatus.I;
            first.Stars = 3;
            first.CashDevice.GetCash();
            // 7 * 24 * 3600 = 604,800 seconds, one week.
            saved.GetCurrentCity.Cafes["CAFE_2"].TimeOpen(7 * 24 * 3600);
            saved.Save();

            // Dropping the cached map makes the next GlobalStatus.I read the saved file.
            CafeScene.ForgetMap();
            GlobalStatus loaded = GlobalStatus.I;
            global::World.Cafe second = loaded.GetCurrentCity.Cafes["CAFE_2"];
            // The week has not passed, so the check keeps CAFE_2 TimeOpened.
            second.InnerCheck();

            Assert.NotSame(saved, loaded);
            // Two cities, with 8 and 5 cafés.
            Assert.Equal(new[] { 8, 5 }, loaded.Citys.Values.Select(c => c.Cafes.Count));
            Assert.Equal(global::World.Cafe.State.Opened, loaded.GetCurrentCafe.CState);
            Assert.Equal(3, loaded.GetCurrentCafe.Stars);
            // GetCash leaves the cash device at durability 1, and this survives the reload.
            Assert.Equal(1, loaded.GetCurrentCafe.CashDevice.Durability);
            Assert.Equal(global::World.Cafe.State.TimeOpened, second.CState);
            Assert.True(loaded.GetCurrentCity.Cafes["CAFE_3"].Locked);

            // An unreadable file gives the default map again.
            File.WriteAllText(CafeScene.MapPath, "not json");
            CafeScene.ForgetMap();
            Assert.Equal(0, GlobalStatus.I.GetCurrentCity.Cafes["CAFE_1"].Stars);
        }

        [Fact]
        public void CafeOpensForAWeekForADayOrForGoodAtItsPriceInDiamonds()
        {
            CafeScene.NewMap();
            GlobalMap map = BuildMap();
            var wallet = ProfileWrapper.Inst.Wallet;
            var cafes = GlobalStatus.I.GetCurrentCity.Cafes;
            // The argument to OpenCafe is days: 7 for a week, 1 for a day, 0 for good. The week
            // and the day together use up exactly these 130 diamonds.
            wallet[Currency.Dimonds] = 130;

            GlobalStatus.I.CurrentCafeKey = "CAFE_2";
            map.OpenCafe(7);
            GlobalStatus.I.CurrentCafeKey = "CAFE_3";
            map.OpenCafe(0);
            // Opening for good is refused because what is left does not cover it, and the café
            // stays locked.
            Assert.True(cafes["CAFE_3"].Locked);
            map.OpenCafe(1);
            wallet[Currency.Dimonds] = 1000;
            GlobalStatus.I.CurrentCafeKey = "CAFE_4";
            map.OpenCafe(0);

            // Opening CAFE_4 for good takes all 1000 diamonds.
            Assert.Equal(0, wallet[Currency.Dimonds]);
            Assert.Equal(global::World.Cafe.State.TimeOpened, cafes["CAFE_2"].CState);
            Assert.Equal(global::World.Cafe.State.TimeOpened, cafes["CAFE_3"].CState);
            Assert.Equal(global::World.Cafe.State.Opened, cafes["CAFE_4"].CState);
        }

        [Fact]
        public void CafeOpenedForATimeLocksAgainWhenTheTimeIsUp()
        {
            CafeScene.NewMap();
            global::World.Cafe cafe = GlobalStatus.I.GetCurrentCity.Cafes["CAFE_2"];
            // With zero seconds the open time is already up.
            cafe.TimeOpen(0);
            GlobalStatus.I.CurrentCafeKey = "CAFE_2";

            Assert.NotNull(DeviceCtrl.I);
            // This frame runs the time check that locks the café again.
            EngineHost.Frame();

            Assert.True(cafe.Locked);
        }
    }
}
