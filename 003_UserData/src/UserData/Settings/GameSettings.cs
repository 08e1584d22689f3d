/*
 * Per-star reward tables: RewardInformation holds one recipe's payout in coins, keys, diamonds and
 * three bonus counts, and RewardSettings keeps one list of these for each of three stars. A lookup
 * goes from the indexer to GetReward, which takes that star's list from
 * GetAllRewardInformationsForStar and then the first entry whose RecipeId matches.
 * GetAllRewardInformations walks all three lists in star order for callers that need every entry
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Serialization;
using GameData;
using Puzzle.Conditions;
using Utility;
using GameData.Settings;

namespace UserData.Settings
{
    /// <summary>
    /// Reward information for one star.
    /// </summary>
    [Serializable]
    public class RewardInformation
    {
        /// <summary>
        /// Only four of the seven properties are set here, but the three bonus counts keep the int
        /// default of zero anyway, so a new entry pays nothing and belongs to recipe 0.
        /// </summary>
        public RewardInformation()
        {
            RecipeId = 0;
            Coins = 0;
            Keys = 0;
            Diamonds = 0;
        }

        [ShowInInspector]
        public int RecipeId { get; set; }

        [ShowInInspector]
        public int Coins { get; set; }

        [ShowInInspector]
        public int Keys { get; set; }

        [ShowInInspector]
        public int Diamonds { get; set; }

        [ShowInInspector]
        public int HummerBonus { get; set; }

        [ShowInInspector]
        public int CandyBoomb { get; set; }

        [ShowInInspector]
        public int DestroyRandomJewels { get; set; }
    }

    /// <summary>
    /// Reward settings. Contain different bonuses for 3 stars.
    /// </summary>
    [Serializable]
    public class RewardSettings
    {
        /// <summary>
        /// The three lists are used as star indices 0, 1 and 2 by GetAllRewardInformationsForStar.
        /// They are public fields and can be replaced or set to null; GetAllRewardInformations
        /// skips a null list.
        /// </summary>
        public List<RewardInformation> RewardsFirstStar = new List<RewardInformation>();
        public List<RewardInformation> RewardsSecondStar = new List<RewardInformation>();
        public List<RewardInformation> RewardsThirdStar = new List<RewardInformation>();

        /// <summary>
        /// This is a read-only shortcut. For example, settings[5, 1] returns the second-star entry
        /// for recipe 5, or null when no entry matches or the star index is outside 0 to 2.
        /// </summary>
        public RewardInformation this[int recipeId, int starIndex]
        {
            get { return GetReward(recipeId, starIndex); }
        }

        /// <summary>
        /// This is a lazy iterator that skips any null list. Entries come out from the first-star
        /// list, then the second, then the third, so a recipe with rewards on several stars appears
        /// once per star.
        /// </summary>
        public IEnumerable<RewardInformation> GetAllRewardInformations()
        {
            if (RewardsFirstStar != null)
            {
                foreach (RewardInformation reward in RewardsFirstStar)
                {
                    yield return reward;
                }
            }
            if (RewardsSecondStar != null)
            {
                foreach (RewardInformation reward in RewardsSecondStar)
                {
                    yield return reward;
                }
            }
            if (RewardsThirdStar != null)
            {
                foreach (RewardInformation reward in RewardsThirdStar)
                {
                    yield return reward;
                }
            }
        }

        /// <summary>
        /// Returns all reward informations for given star index.
        /// </summary>
        /// <returns>The all reward informations for star.</returns>
        /// <param name="starIndex">Star index.</param>
        public List<RewardInformation> GetAllRewardInformationsForStar(int starIndex)
        {
            // Star indices are zero-based. The stored list itself is returned rather than a copy,
            // so changes made through it alter these settings.
            switch (starIndex)
            {
                case 0:
                    return RewardsFirstStar;
                case 1:
                    return RewardsSecondStar;
                case 2:
                    return RewardsThirdStar;
                // Any other index, such as 3 or -1, logs an error and returns null instead of
                // throwing.
                default:
                    Logger.LogError("Unknown star index " + starIndex);
                    return null;
            }
        }

        /// <summary>
        /// Returns the reward information of the recipe for given star index.
        /// </summary>
        /// <returns>The reward information of the recipe for given star index.</returns>
        /// <param name="recipeId">Recipe identifier.</param>
        /// <param name="starIndex">Star index.</param>
        public RewardInformation GetReward(int recipeId, int starIndex)
        {
            List<RewardInformation> rewards = GetAllRewardInformationsForStar(starIndex);
            if (rewards == null)
            {
                return null;
            }
            // When several entries share a RecipeId, only the first in list order is returned. No
            // match yields null.
            return rewards.FirstOrDefault(reward => reward.RecipeId == recipeId);
        }
    }
}
