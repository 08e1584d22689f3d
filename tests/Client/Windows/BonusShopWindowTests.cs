using System;
using GameData.Progress;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Windows
{
    /// <summary>
    /// Tests in the Engine collection run one at a time, because they share the engine and the
    /// static profile and balance.
    /// </summary>
    [Collection("Engine")]
    public class BonusShopWindowTests
    {
        [Fact]
        public void TheCoinsShopBuysABonusAndRefusesWithoutCoins()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Scene();
            Widgets.Main();
            Widgets.Bundle<BonusShopWindow>("ui/windows/BonusShopWindow");
            // The shop item added below points at this bundle through the Guid "test-hammer". The
            // prefab registered next backs the bundle's resource path.
            BundleContainer.Inst.Bundles.Add(new BundleData { Guid = "test-hammer", Name = "resources/test/hammer", Type = "BonusBundle", BundleModes = { Bundle.Mode.Global } });
            EngineHost.RegisterPrefab("test/hammer", typeof(BonusBundle));
            BalanceWrapper.Inst.Settings.General.ShopSettings.Bonuses.Add(
                new ShopSettings.BonusShopItem(BonusType.HummerBonus) { Amount = 3, Cost = 40, Guid = "test-hammer" });
            Profile profile = ProfileWrapper.Inst;
            // 50 coins buy one 40-coin pack and leave 10, which is less than a second pack costs.
            profile.Wallet[Currency.Coins] = 50;
            int hammers = profile.Bonuses[BonusType.HummerBonus].Count;
            int reported = 0;
            // Delta is signed, so the one purchase reports -40.
            profile.Wallet.OnMoneyCountChanged += (currency, delta) => reported += delta;

            BonusShopWindow window = Interface.Inst.BonusShopWindow;
            window.Show(BonusType.HummerBonus);
            Assert.True(window.IsShown);
            window.BuyClick();
            // Frames run until the window has closed, for at most 60.
            EngineHost.RunFrames(60, () => !window.IsShown);

            Assert.Equal(10, profile.Wallet[Currency.Coins]);
            Assert.Equal(-40, reported);
            Assert.Equal(hammers + 3, profile.Bonuses[BonusType.HummerBonus].Count);
            Assert.False(window.IsShown);

            // 10 coins left: the second pack is refused and nothing changes.
            window.Show(BonusType.HummerBonus);
            window.BuyClick();

            Assert.Equal(10, profile.Wallet[Currency.Coins]);
            Assert.Equal(hammers + 3, profile.Bonuses[BonusType.HummerBonus].Count);
            // A refused purchase leaves the window open.
            Assert.True(window.IsShown);
            // Overspending the wallet directly throws.
            Assert.Throws<Exception>(() => profile.Wallet.RemoveMoney(Currency.Coins, 11));
        }
    }
}
