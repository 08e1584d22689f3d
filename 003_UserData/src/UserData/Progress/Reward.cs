namespace UserData.Progress
{
  using FullSerializer;
  using System;
  using UserData.Settings;

  /// <summary>
  /// Информация про награду полученную за завершение рецепта на X звезд.
  /// </summary>
  public class Reward
  {
    /// <summary>
    /// Пустой конструктор для сериализации.
    /// </summary>
    public Reward()
    {
    }

    /// <summary>
    /// Информация о награде за рецепт.
    /// </summary>
    /// <param name="rewardInformation"></param>
    public Reward(RewardInformation rewardInformation, int starIndex)
    {
      RewardInformation = rewardInformation;
      RecipeId = rewardInformation.RecipeId;
      ForStar = starIndex;
    }

    /// <summary>
    /// Индекс рецепта, за которою отдается награда.
    /// </summary>
    [fsProperty]
    public int RecipeId { get; set; }

    /// <summary>
    /// Краткая информация о наградах рецепта.
    /// </summary>
    [fsIgnore]
    public RewardInformation RewardInformation { get; set; }

    /// <summary>
    /// За какое колчичество звёзд выдается награда
    /// </summary>
    [fsProperty]
    public int ForStar { get; set; }

    /// <summary>
    /// Saved claim flag. It survives re-initialization because existing rewards are updated in
    /// place.
    /// </summary>
    [fsProperty]
    public bool Received { get; set; }
  }
}
