using System.Linq;
using Puzzle.Cells;
using Puzzle.Conditions;
using UserData.Settings;
using Xunit;

namespace Tests.UserData
{
    public class BalanceTests
    {
        [Fact]
        public void DefaultBalanceLoadsWithTypedConfigsAndCashedJewels()
        {
            var balance = DefaultBalance.Load();

            Assert.Equal(1800000, balance.Settings.General.LiveRespawnIntervasl.Total);
            Assert.Equal(new[] { 101, 102, 103 }, balance.GetConfigs<LevelConfig>()
                .Where(c => !(c is FairLevelConfig)).Select(c => c.Id));
            var level = balance.GetConfig<LevelConfig>(103);
            // The three constructor-made master levels are replaced, not added to.
            Assert.Equal(3, level.MLevels.Count);
            Assert.Equal(CellType.Box, level.MLevels[0][2, 2]);
            Assert.Equal(ConditionType.BoxCells, level.MLevels[2].Goals[1]);
            Assert.Equal(2, balance.GetConfig<TableConfig>(1).PlacesCount);
            Assert.Equal(5, balance.GetConfig<CakeDeviceConfig>(3).Reward);

            // Every id a recipe names is a jewel config.
            var recipe = balance.GetConfig<RecipeConfig>(202);
            Assert.Equal(recipe.Jewels, balance.GetJewels(recipe).Select(j => j.Id));
            Assert.All(balance.GetConfigs<RecipeConfig>(), r => Assert.DoesNotContain(null, balance.GetJewels(r)));

            // The names the puzzle engine looks spec jewels up by.
            var names = balance.GetConfigs<SpecJewelConfig>().Select(c => c.Name).ToHashSet();
            Assert.Subset(names, new[] { Box.Name, DownJewelCell.Name, ChocolateCell.Name, FreezedCell.Name,
                JellyCell.Name, UnderJellyObject.Name, "BigBoom", "BigCandy", "DownJewelTarget" }
                .Concat(new[] { typeof(LineBooster), typeof(BoomBooster), typeof(CrossBooster),
                    typeof(DestroyerBooster), typeof(CandyCell), typeof(RocketCell) }.Select(t => t.FullName))
                .ToHashSet());
            // GetConfig<T>(id) finds the first config with that id, so ids are unique.
            Assert.Equal(balance.Configs.Count, balance.Configs.Select(c => c.Id).Distinct().Count());
        }
    }
}
