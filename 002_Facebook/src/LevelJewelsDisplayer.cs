/*
 * Shows icons for a level's collect goals. It hides every image slot, reads the player's progress
 * for the level, and picks the first recipe whose level list contains the level id. It then takes
 * the goals with a positive count at the player's master level and maps each to a jewel config
 * guid through the recipe's jewel list. Each renderer bundle is loaded asynchronously, and goal
 * i's callback shows slot i with the loaded icon.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

public class LevelJewelsDisplayer : MonoBehaviour
{
    [SerializeField] private Image[] jewels;

    private void DisableAllJewels()
    {
        for (int i = 0; i < jewels.Length; i++)
        {
            jewels[i].gameObject.SetActive(false);
        }
    }

    public void Initialize(LevelConfig levelConfig)
    {
        DisableAllJewels();

        var level = ProfileWrapper.Inst.Levels[levelConfig];
        // First throws if no recipe lists this level.
        var recipeConfig = BalanceWrapper.Inst.GetConfigs<RecipeConfig>().First(a => a.Levels.Contains(levelConfig.Id));

        var checkOutJewels = levelConfig.MLevels[level.MasterLevel].CollectGoals.Where(g => g.count > 0).ToList();

        for (int i = 0; i < checkOutJewels.Count; i++)
        {
            var jewel = checkOutJewels[i];
            var jewelId = recipeConfig.Jewels[jewel.indexInRecipeJewels];

            var jeweGuid = BalanceWrapper.Inst.GetConfig<Config>(jewelId).Guid;

            // The index is copied so each callback fills its own slot rather than reading the
            // shared loop variable.
            var jewelIndex = i;

            DataManager.GetBundleByGuidAsync<JewelRenderer>(jeweGuid, jewelRenderer =>
            {
                jewels[jewelIndex].gameObject.SetActive(true);
                jewels[jewelIndex].sprite = jewelRenderer.Icon;
            });
        }
    }
}
