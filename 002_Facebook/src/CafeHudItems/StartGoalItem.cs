/*
 * Shows one level goal in the HUD as an icon and a target count. Each Init variant finds the
 * recipe config whose Levels list contains the level's id and resolves a cell or jewel id to its
 * config Guid. It then stores the target count and calls LoadGoalIcon, which fetches a
 * JewelRenderer bundle by that Guid asynchronously and assigns its icon. The two Init overloads
 * write the count text; InitVipGoal only stores the count. Passing isZeroScale sets the
 * transform's scale to zero, so the item stays invisible until something rescales it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Puzzle;
using UserData.Settings;
using UserData.Progress;

namespace CafeHudItems
{
    public class StartGoalItem : MonoBehaviour
    {
        [SerializeField] private Image m_icon;
        [SerializeField] private Text m_goalCount;

        /// <summary>
        /// Cell or jewel id whose config Guid names the icon bundle to load.
        /// </summary>
        private int m_cellId;
        private int m_count;
        /// <summary>
        /// Starts empty; LoadGoalIcon is only called after a branch has assigned it.
        /// </summary>
        private string m_guid = string.Empty;
        private RecipeConfig m_recipe;

        /// <summary>
        /// Exposes the serialized count label itself rather than the stored number.
        /// </summary>
        public Text GoalCount
        {
            get { return m_goalCount; }
        }

        //------------------------------------------------------------------
        public void Init(Puzzle.Conditions.ConditionType conditionType, Level level, bool isZeroScale = false)
        {
            LevelConfig config = level.Config;
            int masterLevel = level.MasterLevel;
            // MLevels is indexed by the level's current master level, so an out-of-range index
            // throws here.
            MasterLevel mLevel = config.MLevels[masterLevel];

            if (isZeroScale)
            {
                transform.localScale = Vector3.zero;
            }

            // First throws if no recipe config lists this level id.
            m_recipe = BalanceWrapper.Inst.GetConfigs<RecipeConfig>().First(a => a.Levels.Contains(config.Id));
            // Condition types not listed below leave the id, Guid and count unchanged, so no icon
            // is loaded and the text shows the old m_count (0 on a fresh component).
            switch (conditionType)
            {
                case Puzzle.Conditions.ConditionType.BoxCells:
                    {
                        // SpecJewelsIdMap maps ids to special-cell names; this reverse lookup
                        // takes the first id whose name matches the box cell and throws if none
                        // does.
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.Box.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        // The goal is the number of Selected entries marked Box on this master
                        // level, e.g. three Box entries give a count of 3.
                        m_count = mLevel.Selected.Count(a => a == CellType.Box);
                        LoadGoalIcon();
                    }
                    break;
                case Puzzle.Conditions.ConditionType.ChocolateCells:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.ChocolateCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Chocolade);
                        LoadGoalIcon();
                    }
                    break;
                case Puzzle.Conditions.ConditionType.DownJewel:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.DownJewelCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        // Down-jewel and under-jelly goals take their count from the goal list's
                        // length, not from marked cells.
                        m_count = mLevel.DownJewelGoal.Count;
                        LoadGoalIcon();
                    }
                    break;
                case Puzzle.Conditions.ConditionType.FreezedCells:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.FreezedCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Ice);
                        LoadGoalIcon();
                    }
                    break;
                case Puzzle.Conditions.ConditionType.JellyCells:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.JellyCell.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.Selected.Count(a => a == CellType.Jelly);
                        LoadGoalIcon();
                    }
                    break;
                case Puzzle.Conditions.ConditionType.UnderJellyCondition:
                    {
                        m_cellId = JewelContainer.SpecJewelsIdMap.First(a => a.Value == Puzzle.Cells.UnderJellyObject.Name).Key;
                        m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;
                        m_count = mLevel.UnderJellyGoals.Count;
                        LoadGoalIcon();
                    }
                    break;
            }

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
            // indexInRecipeJewels picks a slot in the recipe's Jewels list, whose value is the
            // jewel id; e.g. index 2 with Jewels [5, 7, 9] gives id 9.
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
            // A VIP goal holds several recipe indexes; index chooses which one this item shows,
            // while the count is shared by all of them.
            m_cellId = m_recipe.Jewels[vipGoal.indexesInRecipeJewels[index]];
            m_guid = BalanceWrapper.Inst.GetConfig<Config>(m_cellId).Guid;

            m_count = vipGoal.count;
            // Unlike the other initializers, this one leaves the count text unchanged.
            LoadGoalIcon();
        }

        //------------------------------------------------------------------
        private void LoadGoalIcon()
        {
            // The sprite is assigned in the callback, so m_icon keeps its previous sprite until
            // the bundle arrives.
            DataManager.GetBundleByGuidAsync<JewelRenderer>(m_guid, jewelRenderer =>
                                                                    {
                                                                        m_icon.sprite = jewelRenderer.Icon;
                                                                    });
        }
    }
}
