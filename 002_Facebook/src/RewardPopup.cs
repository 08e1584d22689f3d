/*
 * Displays and grants the reward tied to one star of a recipe. Initialize looks up the reward in
 * the profile. It shows an icon for each positive amount, writes all six counts, then adds the
 * three currencies and the three bonus types to the profile. After granting, it marks the reward
 * as received. Each currency grant sends one analytics event carrying the amount and the new
 * balance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using Core.Utility;
using Currency = UserData.Settings.Currency;

public class RewardPopup : Popup
{
    [SerializeField] private GameObject coins;
    [SerializeField] private Text coinsCount;

    [SerializeField] private GameObject keys;
    [SerializeField] private Text keysCount;

    [SerializeField] private GameObject diamonds;
    [SerializeField] private Text diamondsCount;

    [SerializeField] private GameObject candyBoombBonus;
    [SerializeField] private Text candyBoombCount;

    [SerializeField] private GameObject destroyRandomJewelsBonus;
    [SerializeField] private Text destroyRandomJewelsCount;

    [SerializeField] private GameObject hummerBonus;
    [SerializeField] private Text hummerBonusCount;

    public void Initialize(UserData.Progress.Recipe recipe, int starIndex)
    {
        // Indexed by recipe config id and star index. A null result aborts before anything is
        // shown or granted, and Received stays untouched.
        var reward = ProfileWrapper.Inst.Rewards[recipe.ConfigId, starIndex];
        if (reward == null)
        {
            Debug.LogError("Cant find reward. Check balance settings, Reward initialization and showing popup logic.");
            Hide();
            return;
        }

        EnableRewardsGameObject(reward);
        UpdateRewardCountText(reward);
        GiveRewardToPlayers(reward);

        // Set only after the grant, so the early-return path leaves the reward unreceived.
        reward.Received = true;
    }

    private static void GiveRewardToPlayers(Reward reward)
    {
        // Wallet is updated first, so the balance each event reports below already includes this
        // reward. For example, 100 coins plus a reward of 50 reports amount 50 and balance 150.
        ProfileWrapper.Inst.Wallet[Currency.Coins] += reward.RewardInformation.Coins;
        ProfileWrapper.Inst.Wallet[Currency.Keys] += reward.RewardInformation.Keys;
        ProfileWrapper.Inst.Wallet[Currency.Dimonds] += reward.RewardInformation.Diamonds;

        PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("reception_coins",
            "itemType", "Currency",
            "itemID", "Coins",
            "amount", reward.RewardInformation.Coins.ToString(),
            "rewardReason", "reward_popup",
            "coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Coins].ToString(),
            "level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
        );

        // The medals and diamonds events reuse the "coinsBalance" key for their own currency's
        // balance.
        PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("reception_medals",
            "itemType", "Currency",
            "itemID", "Medals",
            "amount", reward.RewardInformation.Keys.ToString(),
            "rewardReason", "reward_popup",
            "coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Keys].ToString(),
            "level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
        );

        PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("reception_diamonds",
            "itemType", "Currency",
            "itemID", "Diamonds",
            "amount", reward.RewardInformation.Diamonds.ToString(),
            "rewardReason", "reward_popup",
            "coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Dimonds].ToString(),
            "level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
        );

        ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.CandyBoomb].Count += reward.RewardInformation.CandyBoomb;
        ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.DestroyRandomJewels].Count += reward.RewardInformation.DestroyRandomJewels;
        ProfileWrapper.Inst.Bonuses[GameData.Progress.BonusType.HummerBonus].Count += reward.RewardInformation.HummerBonus;
    }

    /// <summary>
    /// An amount of zero or less hides that icon. Only positive amounts show.
    /// </summary>
    private void EnableRewardsGameObject(Reward reward)
    {
        coins.SetActive(reward.RewardInformation.Coins > 0);
        keys.SetActive(reward.RewardInformation.Keys > 0);
        diamonds.SetActive(reward.RewardInformation.Diamonds > 0);

        candyBoombBonus.SetActive(reward.RewardInformation.CandyBoomb > 0);
        destroyRandomJewelsBonus.SetActive(reward.RewardInformation.DestroyRandomJewels > 0);
        hummerBonus.SetActive(reward.RewardInformation.HummerBonus > 0);
    }

    /// <summary>
    /// Writes every count, including those whose icons were just hidden.
    /// </summary>
    private void UpdateRewardCountText(Reward reward)
    {
        coinsCount.text = reward.RewardInformation.Coins.ToString();
        keysCount.text = reward.RewardInformation.Keys.ToString();
        diamondsCount.text = reward.RewardInformation.Diamonds.ToString();

        candyBoombCount.text = reward.RewardInformation.CandyBoomb.ToString();
        destroyRandomJewelsCount.text = reward.RewardInformation.DestroyRandomJewels.ToString();
        hummerBonusCount.text = reward.RewardInformation.HummerBonus.ToString();
    }
}
