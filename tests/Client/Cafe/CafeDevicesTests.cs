/*
 * Checks the café devices by sending DeviceCtrl interactions by object name, as clicks on a device
 * or on a window's buttons would. Each test then reads the wallet, the device's state and the
 * windows found by their path under Canvas. Each test opens a fresh café map through the CafeScene
 * helpers, with any extra configs it names. Dispose puts the default balance back afterwards.
 * Currency.Keys holds the medals.
 */
using System;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;
using World;
using Xunit;

namespace Tests.Client.Cafe
{
    [Collection("Engine")]
    public class CafeDevicesTests : IDisposable
    {
        /// <summary>
        /// The wallet is read from the current profile on each access, so it follows a profile that
        /// a helper reloads.
        /// </summary>
        private static Wallet Wallet
        {
            get { return ProfileWrapper.Inst.Wallet; }
        }

        public void Dispose()
        {
            CafeScene.DefaultBalance();
        }

        /// <summary>
        /// The café scene with its device windows; DeviceCtrl ticks the current café every frame.
        /// </summary>
        private static global::World.Cafe Open(params string[] extraConfigs)
        {
            global::World.Cafe cafe = CafeScene.NewMap(extraConfigs);
            CafeScene.Canvas();
            CafeScene.Analytics();
            Assert.NotNull(DeviceCtrl.I);
            // One frame lets DeviceCtrl tick the new café once before the first interaction.
            EngineHost.Frame();
            return cafe;
        }

        [Fact]
        public void CashBoxPaysACoinPerUseAndIsRepairedAfterTwo()
        {
            global::World.Cafe cafe = Open();
            int coins = Wallet[Currency.Coins];

            for (int use = 0; use < 3; use++)
            {
                DeviceCtrl.I.Interaction("cashbox");
                EngineHost.Frame();
            }

            // Three uses add only 2 coins: the first two pay one each, and the third finds the
            // cash box damaged.
            Assert.Equal(coins + 2, Wallet[Currency.Coins]);
            Assert.True(cafe.CashDevice.Damaged);
            Assert.NotNull(GameObject.Find("Canvas/REPAIR_WND"));

            // The repair window's interaction comes first; the next use of the cash box then finds
            // it repaired and the window closed.
            DeviceCtrl.I.Interaction("REPAIR_WND");
            DeviceCtrl.I.Interaction("cashbox");

            Assert.False(cafe.CashDevice.Damaged);
            Assert.Null(GameObject.Find("Canvas/REPAIR_WND"));
        }

        [Fact]
        public void DailyBonusFillsWithMedalsThenPaysTheChosenReward()
        {
            global::World.Cafe cafe = Open();
            int diamonds = Wallet[Currency.Dimonds];

            Wallet[Currency.Keys] += 30;
            DeviceCtrl.I.Interaction("ITEM_1");
            // Taking 10 medals back after the interaction leaves the bar at 30/50, and no diamonds
            // are paid while the bar is short.
            Wallet[Currency.Keys] -= 10;
            Assert.Equal(diamonds, Wallet[Currency.Dimonds]);
            Assert.Equal("30/50", cafe.DBonus.RqText);

            Wallet[Currency.Keys] += 30;
            Assert.Equal("50/50", cafe.DBonus.RqText);
            // With the bar at 50/50, two interactions pay 5 diamonds in all and restart the count
            // at 0/50.
            DeviceCtrl.I.Interaction("ITEM_1");
            DeviceCtrl.I.Interaction("ITEM_1");

            Assert.Equal(diamonds + 5, Wallet[Currency.Dimonds]);
            Assert.Equal("0/50", cafe.DBonus.RqText);
        }

        [Fact]
        public void BonusOvenTakesItsPriceOnceAndBakesAndAnUpgradeOpensTheNextSlot()
        {
            global::World.Cafe cafe = Open();
            Wallet[Currency.Coins] = 800;

            DeviceCtrl.I.Interaction("coffee_mashine");
            // Before the upgrade, slot 2 has no button; after it, slot 2 has one and slot 3 still
            // does not.
            Assert.Null(GameObject.Find("Canvas/BONUS_WND/BONUS_2/BTN"));
            DeviceCtrl.I.Interaction("NEW_BT_ADD");
            Assert.NotNull(GameObject.Find("Canvas/BONUS_WND/BONUS_2/BTN"));
            Assert.Null(GameObject.Find("Canvas/BONUS_WND/BONUS_3/BTN"));
            DeviceCtrl.I.Interaction("BONUS_1");
            DeviceCtrl.I.Interaction("BONUS_1");

            // 800 coins fall to 10: 790 go on the upgrade and one bake, and the second BONUS_1
            // takes nothing more.
            Assert.Equal(10, Wallet[Currency.Coins]);
            // Neither idle nor ready means the first slot is baking.
            Assert.False(cafe.Bonuses[0].Idle);
            Assert.False(cafe.Bonuses[0].Ready);
        }

        [Fact]
        public void ExchangeTradesOncePerCycleAndOnlyWithTheDemandInTheWallet()
        {
            global::World.Cafe cafe = Open();
            ExSet.ExRec offer = cafe.Exchange.Current.Table[0];
            Wallet[Currency.Coins] = 0;
            Wallet[Currency.Energy] = 0;

            DeviceCtrl.I.Interaction("exchange");
            // The first trade finds the demand missing and changes nothing, so the offer stays
            // available.
            DeviceCtrl.I.Interaction("CHANGE_3");
            Assert.False(offer.Depleted);
            Assert.Equal(0, Wallet[offer.Offer.Type]);

            // The wallet holds the demand twice over, yet only one of the two trades goes through.
            // For a demand of 5, the wallet keeps 5 and gains one offer.
            Wallet[offer.Demand.Type] = offer.Demand.Count * 2;
            DeviceCtrl.I.Interaction("CHANGE_3");
            DeviceCtrl.I.Interaction("CHANGE_3");

            Assert.True(offer.Depleted);
            Assert.Equal(offer.Demand.Count, Wallet[offer.Demand.Type]);
            Assert.Equal(offer.Offer.Count, Wallet[offer.Offer.Type]);
        }

        [Fact]
        public void MiniGamePaysItsRewardOnTheFirstWinOnly()
        {
            GamesGroup games = Open(CafeScene.MusicDeviceRecipe).Games;
            int coins = Wallet[Currency.Coins];
            int medals = Wallet[Currency.Keys];

            games[0].Start();
            // A loss puts the started game back to None and pays nothing.
            games.LevelLose(games[0].LevelId);
            Assert.Equal(global::World.GameState.State.None, games[0].CState);
            Assert.Equal(coins, Wallet[Currency.Coins]);

            // Game 0 is won twice and game 2 once, without being started. In all, the wallet gains
            // 100 coins and 20 medals, and game 0 ends Played.
            games.LevelWin(games[0].LevelId);
            games.LevelWin(games[0].LevelId);
            games.LevelWin(games[2].LevelId);

            Assert.Equal(global::World.GameState.State.Played, games[0].CState);
            Assert.Equal(coins + 100, Wallet[Currency.Coins]);
            Assert.Equal(medals + 20, Wallet[Currency.Keys]);
        }
    }
}
