/*
 * Builds profiles from the default balance and checks their starting values, what a won or lost
 * session pays and opens, lives coming back over time, item buying, and a save made with
 * Serializer.Serialize read back by DefaultBalance.Reload. xUnit builds a new class instance per
 * test, so each test gets its own balance and may change it before making a profile.
 */
using System;
using System.Linq;
using Core.Serialization;
using GameData.Progress;
using Puzzle;
using Puzzle.Steps;
using UserData.Progress;
using UserData.Settings;
using Xunit;
using PuzzleProgress = Puzzle.Progress;

namespace Tests.UserData
{
    public class ProfileTests
    {
        /// <summary>
        /// Changed by some tests (AddConfig, bonus settings); the new instance per test keeps those
        /// changes from reaching other tests.
        /// </summary>
        private readonly Balance m_balance = DefaultBalance.Load();

        /// <summary>
        /// Every call makes a separate profile from this test's balance, so a test can build one
        /// after changing the balance.
        /// </summary>
        private Profile NewProfile()
        {
            return Profile.Load(null, m_balance, null);
        }

        [Fact]
        public void NewProfileStartsFromTheBalance()
        {
            var profile = NewProfile();

            // The starting wallet, lives and bonuses checked here are those that later tests add
            // to: 100 coins and 10 keys.
            Assert.Equal(100, profile.Wallet[Currency.Coins]);
            Assert.Equal(10, profile.Wallet[Currency.Keys]);
            Assert.Equal(5, profile.Lives.CurrectNumber);
            Assert.Equal(2, profile.Bonuses[BonusType.HummerBonus].Count);
            Assert.Equal(101, profile.Levels.Current.ConfigId);
            Assert.Equal(LevelStatus.Available, profile.Levels.Current.Status);
            Assert.Equal(ItemStatus.Bought, profile.Items[1].Status);
            Assert.Equal(ItemStatus.Available, profile.Items[4].Status);
            Assert.IsType<CakeDevice>(profile.Items[3]);
            // The bought table seats the current level's visitor and the next one's.
            Assert.Equal(new[] { 101, 102 }, profile.Visitors.All.Select(v => v.Level.ConfigId));
            Assert.All(profile.Visitors.All, v => Assert.Same(profile.Items[1], v.Table));
            // Levels start with the first friend: the balance's embedded one.
            Assert.True(profile.Friends.All.First().Embedded);
        }

        [Fact]
        public void FairLevelsAreBuiltAndTheFairStarts()
        {
            var profile = NewProfile();

            // Exactly one fair level exists, and the indexer by id 401 returns the same object as
            // the fair list.
            var fair = Assert.Single(profile.Levels.FairLevels.All);
            Assert.IsType<FairLevelConfig>(fair.Config);
            Assert.Same(fair, profile.Levels[401]);

            // Only after StartAction is the fair level current and available.
            profile.FairData.StartAction();

            Assert.Same(fair, profile.Levels.FairLevels.Current);
            Assert.Equal(LevelStatus.Available, fair.Status);
        }

        [Fact]
        public void BoughtBoosterDeviceAddsStartBoosters()
        {
            // The config has to be added before NewProfile, as the profile reads the balance when
            // it is built.
            var device = m_balance.AddConfig<BoosterDeviceConfig>();
            device.BoosterId = 21;
            device.BoosterCount = 2;
            device.Bought = true;

            var profile = NewProfile();

            Assert.Equal(2, profile.StartBoosters[21]);
        }

        [Fact]
        public void LostLifeComesBackAfterTheRespawnTime()
        {
            var profile = NewProfile();

            // Removing a life leaves 4 and starts the wait; the next one is reported between 29
            // and 30 minutes away.
            profile.Lives.RemoveLive();
            profile.Lives.Update(0.02f);
            Assert.Equal(4, profile.Lives.CurrectNumber);
            Assert.InRange(profile.Lives.TimeToNextLive.Span.TotalMinutes, 29, 30);

            // Moving the last spawn 31 minutes back stands in for waiting, so the next Update
            // restores the fifth life.
            profile.Lives.LastLiveSpawned -= TimeSpan.FromMinutes(31);
            profile.Lives.Update(0.02f);

            Assert.Equal(5, profile.Lives.CurrectNumber);
            // Once lives are full, LastLiveSpawned goes back to DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, profile.Lives.LastLiveSpawned);
        }

        [Fact]
        public void WonSessionPaysOneStarAndOpensTheNextLevel()
        {
            var profile = NewProfile();
            var level = profile.Levels.Current;

            profile.StartSession(level);
            // Over the third threshold (300), yet a first win gives only the first star.
            profile.EndSession(new PuzzleProgress { Score = 350 }, GameResult.Victory, HelpType.None);

            Assert.Null(profile.Session);
            Assert.Equal(LevelStatus.Cleard, level.Status);
            Assert.True(level.FirstStar);
            Assert.False(level.ThirdStar);
            Assert.Equal(350, level.BestScore);
            Assert.Equal(1, level.Attempts);
            // The first win raises coins from 100 to 110 and keys from 10 to 11, and makes level
            // 102 current.
            Assert.Equal(110, profile.Wallet[Currency.Coins]);
            Assert.Equal(11, profile.Wallet[Currency.Keys]);
            Assert.Equal(1, profile.Stars.CurrentStar);
            Assert.Equal(102, profile.Levels.Current.ConfigId);
            Assert.Equal(LevelStatus.Available, profile.Levels.Current.Status);

            // A loss counts an attempt and clears nothing.
            profile.StartSession(profile.Levels.Current);
            // The defeat on 102 counts its first attempt while the level stays Available and
            // current.
            profile.EndSession(new PuzzleProgress { Score = 10 }, GameResult.Defeat, HelpType.None);
            Assert.Equal(1, profile.Levels.Current.Attempts);
            Assert.Equal(LevelStatus.Available, profile.Levels.Current.Status);
        }

        [Fact]
        public void BoughtTableSeatsAVisitor()
        {
            var profile = NewProfile();

            Assert.False(profile.BuyItem(m_balance.GetConfig<ItemConfig>(3)));
            // Item 4 costs keys: 10 become 5, and its bought table gets a visitor for level 103,
            // which is only Visible.
            Assert.True(profile.BuyItem(m_balance.GetConfig<ItemConfig>(4)));

            Assert.Equal(5, profile.Wallet[Currency.Keys]);
            Assert.Equal(ItemStatus.Bought, profile.Items[4].Status);
            var visitor = Assert.Single(profile.Visitors.All, v => v.Table == profile.Items[4]);
            Assert.Equal(103, visitor.Level.ConfigId);
            Assert.Equal(LevelStatus.Visible, visitor.Level.Status);
        }

        [Fact]
        public void BonusWonBeforeItsLevelIsOpenBecomesAvailable()
        {
            // Set before the profile is built; the bonus added afterwards is available anyway.
            m_balance.Settings.General.BonusesSettings[BonusType.OneTypeKiller].AvailableFrom = 2;
            var profile = NewProfile();

            profile.Bonuses.AddBonus(BonusType.OneTypeKiller, 1);

            Assert.Equal(1, profile.Bonuses[BonusType.OneTypeKiller].Count);
            Assert.True(profile.Bonuses[BonusType.OneTypeKiller].Avaliable);
        }

        [Fact]
        public void VisitorsForClosedLevelsBeyondTheTablePlacesAreLetGoOnLoad()
        {
            var profile = NewProfile();
            profile.StartSession(profile.Levels.Current);
            profile.EndSession(new PuzzleProgress { Score = 150 }, GameResult.Victory, HelpType.None);
            // Two visitors wait at the one table for level 103, which the load closes again.
            profile.Visitors.SpawnVisitor(profile.Levels[103], (Table)profile.Items[1], 1);
            profile.Visitors.SpawnVisitor(profile.Levels[103], (Table)profile.Items[1], 1);
            // Saved into the profile, so the reload sees 103 as closed and keeps one of the two
            // visitors.
            profile.Levels.VisibleIndex = 2;

            var loaded = DefaultBalance.Reload(Serializer.Serialize(profile), m_balance);

            Assert.Single(loaded.Visitors.All, v => v.Level.ConfigId == 103);
        }

        [Fact]
        public void SavedProfileLoadsBackEqualWithSharedObjects()
        {
            var profile = NewProfile();
            profile.StartSession(profile.Levels.Current);
            profile.EndSession(new PuzzleProgress { Score = 150 }, GameResult.Victory, HelpType.None);
            profile.Lives.RemoveLive();
            profile.Visitors[profile.Levels[102]].Status = VisitorStatus.Hidden;
            profile.Wear.AddPrize(Wear.Device.Cashbox, Wear.PrizeType.Coins, 7);
            // A second session is left open when saving, to check how the load handles it.
            profile.StartSession(profile.Levels.Current);

            var loaded = DefaultBalance.Reload(Serializer.Serialize(profile), m_balance);

            Assert.Equal(profile.UniqueUserId, loaded.UniqueUserId);
            Assert.Equal(profile.Wallet[Currency.Coins], loaded.Wallet[Currency.Coins]);
            Assert.Equal(profile.Wallet[Currency.Keys], loaded.Wallet[Currency.Keys]);
            // Lives round-trip: the one life removed before saving is still missing after the
            // load.
            Assert.Equal(4, loaded.Lives.CurrectNumber);
            Assert.Equal(profile.Stars.CurrentStar, loaded.Stars.CurrentStar);
            Assert.Equal(profile.Levels.CurrentIndex, loaded.Levels.CurrentIndex);
            Assert.Equal(profile.Levels.All.Select(l => (l.ConfigId, l.Status, l.FirstStar, l.BestScore)),
                loaded.Levels.All.Select(l => (l.ConfigId, l.Status, l.FirstStar, l.BestScore)));
            Assert.Equal(profile.Items.All.Select(i => (i.GetType(), i.ConfigId, i.Status)),
                loaded.Items.All.Select(i => (i.GetType(), i.ConfigId, i.Status)));
            Assert.Equal(7, Assert.Single(loaded.Wear.Received).Count);
            // The session left open is closed on load; the visitor of the cleared level is let go.
            Assert.Null(loaded.Session);
            Assert.Equal(GameResult.AppClose, loaded.Levels.PrevLevelResult);
            // Visitors for level 101 drop out, as that level was cleared before saving; all other
            // visitors must come back unchanged.
            Assert.Equal(profile.Visitors.All.Where(v => v.Level.ConfigId != 101)
                    .Select(v => (v.ConfigId, v.Level.ConfigId, v.Table.ConfigId, v.TablePlace, v.Status)),
                loaded.Visitors.All.Select(v => (v.ConfigId, v.Level.ConfigId, v.Table.ConfigId, v.TablePlace, v.Status)));
            // A visitor's level and table are the very objects of Levels.All and Items.All.
            Assert.All(loaded.Visitors.All, v =>
            {
                Assert.Same(loaded.Levels[v.Level.ConfigId], v.Level);
                Assert.Same(loaded.Items[v.Table.ConfigId], v.Table);
            });

            // Text that does not parse gives null; with the third argument true a new profile
            // comes back instead, starting with 100 coins.
            Assert.Null(DefaultBalance.Reload("not json", m_balance));
            Assert.Equal(100, DefaultBalance.Reload("not json", m_balance, true).Wallet[Currency.Coins]);
        }
    }
}
