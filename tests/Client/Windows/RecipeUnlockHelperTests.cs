using System.Collections.Generic;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class RecipeUnlockHelperTests
    {
        [Fact]
        public void ARecipeUnlocksItsLevelsOnceItsDeviceIsBought()
        {
            EngineHost.Reset();
            ProfileWrapper.LoadNew();
            Recipe recipe = ProfileWrapper.Inst.Recipes[203];
            // A copy of the recipe that the cake stand unlocks, over two levels.
            var config = (RecipeConfig)recipe.Config.Clone();
            config.DeviceIdToUnlock = 3;
            // Order matters: the first listed level becomes Available, the next only Visible.
            config.Levels = new List<int> { 103, 102 };
            recipe.Config = config;
            Level first = ProfileWrapper.Inst.Levels[103];
            Level second = ProfileWrapper.Inst.Levels[102];
            first.Status = LevelStatus.NotAvailable;
            second.Status = LevelStatus.NotAvailable;

            // Device 3 is not bought yet, so nothing unlocks.
            RecipeUnlockHelper.UnlockIfNeed(203, ProfileWrapper.Inst);
            Assert.Equal(LevelStatus.NotAvailable, first.Status);

            ProfileWrapper.Inst.Items[3].Status = ItemStatus.Bought;
            RecipeUnlockHelper.UnlockIfNeed(203, ProfileWrapper.Inst);

            Assert.Equal(LevelStatus.Available, first.Status);
            Assert.Equal(LevelStatus.Visible, second.Status);
        }
    }
}
