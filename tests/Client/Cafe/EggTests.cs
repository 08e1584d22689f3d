using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameData.Progress;
using Tests.Client.Windows;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Cafe
{
    [Collection("Engine")]
    public class EggTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void EggIsDrawnByWeightAmongUnlockedOnesAndOpeningItCreditsItsContents()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            UnityEngine.Random.seed = 7;

            // A new profile has not reached the hammer, so the hammer egg is never drawn; of the
            // other two the heavier (60 against 30) comes more often.
            var drawn = Enumerable.Range(0, 300).Select(i => RandomBoxHelper.GetConfig()).ToList();
            Assert.Equal(new[] { "CoinsEgg", "KeysEgg" }, drawn.Select(c => c.Name).Distinct().OrderBy(n => n));
            Assert.InRange(drawn.Count(c => c.Name == "CoinsEgg"), 170, 230);

            ProfileWrapper.Inst.Levels.Open(3);
            RandomBoxConfig egg = Enumerable.Range(0, 300).Select(i => RandomBoxHelper.GetConfig()).First(c => c.BonusContents.Any(n => n > 0));

            // The window's prefab with its three slots, and the interface's loading screen and icons.
            Widgets.Scene();
            CafeScene.Analytics();
            AboutRandomBoxWindow prefab = Widgets.Bundle<AboutRandomBoxWindow>("ui/windows/AboutRandomBoxWindow");
            Widgets.Set(prefab, typeof(AboutRandomBoxWindow), "m_description", Enumerable.Range(0, 3).Select(i => Widgets.Prefab<Text>("test/description" + i)).ToArray());
            Widgets.Set(prefab, typeof(AboutRandomBoxWindow), "m_icon", Enumerable.Range(0, 3).Select(i => Widgets.Prefab<Image>("test/icon" + i)).ToArray());
            // DataManager keeps the prefabs it loaded across tests, so the interface's own copy is filled.
            Icons icons = Interface.Inst.Icons;
            Icon(icons, "m_currencyIcons", "CurrencyIcon", "m_currency", Currency.Coins);
            Icon(icons, "m_currencyIcons", "CurrencyIcon", "m_currency", Currency.Keys);
            Icon(icons, "m_bonusIcons", "BonusIcon", "m_bonusType", BonusType.HummerBonus);
            int coins = ProfileWrapper.Inst.Wallet[Currency.Coins];
            int hammers = ProfileWrapper.Inst.Bonuses[BonusType.HummerBonus].Count;

            // Opened as the postbox opens a friend's egg; closing it twice pays once.
            AboutRandomBoxWindow window = Interface.Inst.AboutRandomBoxWindow;
            window.Show();
            window.SetValues(egg);
            window.Hide();
            window.Hide();

            Assert.Equal(coins + egg.Contents[(int)RandomBoxContentType.Money], ProfileWrapper.Inst.Wallet[Currency.Coins]);
            Assert.Equal(hammers + egg.BonusContents[(int)BonusType.HummerBonus], ProfileWrapper.Inst.Bonuses[BonusType.HummerBonus].Count);

            // The same window shows the next egg, which pays too.
            EngineHost.RunFrames(60, () => !window.IsShown);
            window.Show();
            window.SetValues(egg);
            window.Hide();

            Assert.Equal(coins + 2 * egg.Contents[(int)RandomBoxContentType.Money], ProfileWrapper.Inst.Wallet[Currency.Coins]);
        }

        private static void Icon(Icons icons, string list, string type, string key, object value)
        {
            object entry = Activator.CreateInstance(typeof(Icons).GetNestedType(type, BindingFlags.NonPublic), true);
            entry.GetType().GetField(key, Private).SetValue(entry, value);
            ((IList)typeof(Icons).GetField(list, Private).GetValue(icons)).Add(entry);
        }
    }
}
