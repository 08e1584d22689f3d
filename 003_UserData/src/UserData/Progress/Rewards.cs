/*
 * Keeps one Reward for each recipe and star index from 0 to 2. InternalInitialize merges them with
 * the balance reward settings: existing rewards keep Received and get fresh RewardInformation, and
 * missing ones are added. Entries no longer in the settings stay in All, with RewardInformation
 * unset after loading, since that property is not serialized.
 */
namespace UserData.Progress
{
  using FullSerializer;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UserData.Settings;

  /// <summary>
  /// Прогресс, связанный с тем какие награды полученны за каждый рецепт.
  /// </summary>
  public class Rewards
  {
    public List<Reward> All { get; set; }

    public Reward this[int recipeId, int starIndex]
    {
      get
      {
        // Returns null if there is no match; the first match wins if there are duplicates.
        return All.FirstOrDefault(reward => reward.RecipeId == recipeId && reward.ForStar == starIndex);
      }
    }

    public virtual void InternalInitialize(Balance balance)
    {
      var rewardSettings = balance.Settings.General.RewardSettings;
      CreateNewRewardsAndUpdateOld(rewardSettings);
    }

    private void CreateNewRewardsAndUpdateOld(RewardSettings rewardSettings)
    {
      if (All == null)
      {
        All = new List<Reward>();
      }

      // Star indices 0, 1 and 2.
      for (int i = 0; i < 3; i++)//проверяем награды за кол-вол звезд
      {
        var infos = rewardSettings.GetAllRewardInformationsForStar(i);

        foreach (var information in infos)
        {
          var reward = this[information.RecipeId, i];

          if (reward != null)
          {
            reward.RewardInformation = information;
          }
          else
          {
            All.Add(new Reward(information, i));
          }
        }
      }
    }

    public bool HasReceivedStarForRecipe(int recipeId, int starIndex)
    {
      var reward = this[recipeId, starIndex];
      // A missing reward counts as not received.
      return reward != null && reward.Received;
    }
  }
}
