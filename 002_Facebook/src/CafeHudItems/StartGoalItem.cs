using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Puzzle;
using UserData.Settings;
using UserData.Progress;

namespace CafeHudItems
{
    /// <summary>
    /// Icon and count for one level goal, shown before the level starts.
    /// </summary>
    public class StartGoalItem : MonoBehaviour
    {
        [SerializeField] private Image m_icon;
        [SerializeField] private Text m_goalCount;

        private int m_cellId;
        private int m_count;
        private string m_guid = string.Empty;
        private RecipeConfig m_recipe;

        public Text GoalCount
        {
            get { return m_goalCount; }
        }

        //------------------------------------------------------------------
        public void Init(Conditions.ConditionType conditionType, Level level, bool isZeroScale = false)
        {
            LevelConfig config = level.Config;
            int masterLevel = level.MasterLevel;
            MasterLevel mLevel = config.MLevels[masterLevel];

            if (isZeroScale)
            {
                transform.localScale = Vector3.zero;
            }

            m_recipe = BalanceWrapper.Inst.GetConfigs<RecipeConfig>().First(a => a.Levels.Contains(config.Id));
            switch (conditionType)
            {
                case Conditions.ConditionType.Box:
                    {
                        // The cell id is looked up by name in the special-jewel map, then its guid
                        // picks the icon bundle.
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.Box.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        // Box, chocolate, freeze and jelly goals count the matching selected
                        // cells; down-jewel and under-jelly goals take the size of their own goal
                        // lists.
                        m_count = mLevel.Selected.Count(a => a == CellType.Box);
                        LoadGoalIcon();
                    }
                    break;
                case Conditions.ConditionType.ChocolateCell:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.ChocolateCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Chocolate);
                        LoadGoalIcon();
                    }
                    break;
                case Conditions.ConditionType.DownJewelCell:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.DownJewelCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.DownJewelGoal.Count;
                        LoadGoalIcon();
                    }
                    break;
                case Conditions.ConditionType.Freeze:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.FreezedCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Freeze);
                        LoadGoalIcon();
                    }
                    break;
                case Conditions.ConditionType.JellyCell:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.JellyCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Jelly);
                        LoadGoalIcon();
                    }
                    break;
                case Conditions.ConditionType.UnderJellyCell:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Cells.UnderJellyObject.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.UnderJellyGoals.Count;
                        LoadGoalIcon();
                    }
                    break;
            }

            // Condition types that are not listed leave the count at its last value, zero on a
            // fresh item.
            m_goalCount.text = m_count.ToString();
        }

        //------------------------------------------------------------------
        public void Init(CollectGoalConfig collectGoal, LevelConfig level, bool isZeroScale = false)
        {
            if (isZeroScale)
            {
                transform.localScale = Vector3.zero;
            }

            m_recipe = BalanceWrapper.Inst.GetConfigs<RecipeConfig>().First(a => a.Levels.Contains(level.Id));
            // The goal stores an index into the recipe's jewel list, not a cell id.
            m_cellId = m_recipe.Jewels[collectGoal.indexInRecipeJewels];
            m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;

            m_count = collectGoal.count;
            LoadGoalIcon();
            m_goalCount.text = m_count.ToString();
        }

        //------------------------------------------------------------------
        public void InitVipGoal(LevelConfig level, VipCollectGoalConfig vipGoal, int index)
        {
            m_recipe = BalanceWrapper.Inst.GetConfigs<RecipeConfig>().First(a => a.Levels.Contains(level.Id));
            m_cellId = m_recipe.Jewels[vipGoal.indexesInRecipeJewels[index]];
            m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;

            m_count = vipGoal.count;
            LoadGoalIcon();
        }

        //------------------------------------------------------------------
        private void LoadGoalIcon()
        {
            // The icon appears once the bundle has loaded, so it may stay empty for a few frames.
            DataManager.GetBundleByGuidAsync<JewelRenderer>(m_guid, jewelRenderer =>
                                                                    {
                                                                        m_icon.sprite = jewelRenderer.Icon;
                                                                    });
        }
    }
}
