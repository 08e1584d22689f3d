/*
 * Shows a group of prizes as one postbox entry and hands them out on click. Init sets the title
 * and icon from the first prize's type and shows the summed count. ButtonClick grants that sum as
 * the matching bonus, lives or coins, and logs the grant to analytics with "watch_random_box" as
 * the source. It then removes every grouped prize from the received list and raises OnDeleteItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using static GameData.Progress.Wear;
using UnityEngine;
using UnityEngine.UI;

public class PostboxWindowWearMessageElement : MonoBehaviour, IPostWindowMessageElement {
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_buttonText;

    [SerializeField]
    private Text m_prizeCount;
    
    [SerializeField]
    private Image m_icon;
    
    [SerializeField]
    private GameObject m_button;
    
    [SerializeField]
    private Sprite m_coinsSprite;
    
    [SerializeField]
    private Sprite m_livesSprite;
    
    [SerializeField]
    private Sprite m_replaceSprite;
    
    [SerializeField]
    private Sprite m_hunmmerSprite;
    
    [SerializeField]
    private Sprite m_napkinsSprite;

    public event Action OnDeleteItem;

    private Network.Puzzle.Types.PurchaseStatus m_status;

    private bool m_default;

    /// <summary>
    /// The whole group is treated as the first prize's type, and only the counts are summed.
    /// </summary>
    private List<Prize> m_prizes;
    
    public void Init(List<Prize> prizes) {
        m_prizes = prizes;
        m_buttonText.text = LocalizationManager.Instance.GetString("get");
        // The button always reads "get". Unlisted types leave the title and icon unchanged.
        switch (prizes[0].Type) {
            case PrizeType.Coins:
                m_title.text = LocalizationManager.Instance.GetString("wear_coins_message");
                m_icon.sprite = m_coinsSprite;
                break;
            case PrizeType.Life:
                m_title.text = LocalizationManager.Instance.GetString("wear_lives_message");
                m_icon.sprite = m_livesSprite;
                break;
            case PrizeType.ReplaceBonus:
                m_title.text = LocalizationManager.Instance.GetString("wear_bonus_message");
                m_icon.sprite = m_replaceSprite;
                break;
            case PrizeType.HummerBonus:
                m_title.text = LocalizationManager.Instance.GetString("wear_bonus_message");
                m_icon.sprite = m_hunmmerSprite;
                break;
            case PrizeType.NapkinBonus:
                m_title.text = LocalizationManager.Instance.GetString("wear_bonus_message");
                m_icon.sprite = m_napkinsSprite;
                break;
        }

        // For example, counts 2 and 3 show "5".
        m_prizeCount.text = prizes.Sum(a => a.Count).ToString();

    }

    public void ButtonClick() {
        // Grants the same sum that Init displayed.
        var count = m_prizes.Sum(a => a.Count);
        switch (m_prizes[0].Type) {
            // NapkinBonus is granted as the DestroyRandomJewels bonus type.
            case PrizeType.NapkinBonus:
                ProfileWrapper.Inst.Bonuses.AddBonus(GameData.Progress.BonusType.DestroyRandomJewels, count);
                PuzzleAnalyticsManager.Inst.RewardGain(GameData.Progress.BonusType.DestroyRandomJewels.ToString(), "Bonuses", count, "watch_random_box");
                break;
            case PrizeType.HummerBonus:
                ProfileWrapper.Inst.Bonuses.AddBonus(GameData.Progress.BonusType.HummerBonus, count);
                PuzzleAnalyticsManager.Inst.RewardGain(GameData.Progress.BonusType.HummerBonus.ToString(), "Bonuses", count, "watch_random_box");
                break;
            case PrizeType.ReplaceBonus:
                ProfileWrapper.Inst.Bonuses.AddBonus(GameData.Progress.BonusType.ReplaceBonus, count);
                PuzzleAnalyticsManager.Inst.RewardGain(GameData.Progress.BonusType.ReplaceBonus.ToString(), "Bonuses", count, "watch_random_box");
                break;
            case PrizeType.Life:
                // Lives from this source are counted as LiveType.Watch.
                ProfileWrapper.Inst.Lives.AddLives(UserData.Progress.LiveType.Watch, count);
                PuzzleAnalyticsManager.Inst.RewardGain("Lives", "Lives", count, "watch_random_box");
                break;
            case PrizeType.Coins:
                // Coins go straight into the wallet's Coins currency.
                ProfileWrapper.Inst.Wallet[UserData.Settings.Currency.Coins] += count;
                PuzzleAnalyticsManager.Inst.RewardGain("Coins", "Currency", count, "watch_random_box");
                break;
                
        }
        
        // Every grouped prize is removed, including those whose type had no grant case above.
        // OnDeleteItem is raised only after the removal.
        foreach (var prize in m_prizes) {
            ProfileWrapper.Inst.Wear.Received.Remove(prize);
        }
        OnDeleteItem.SafeInvoke();
    }
}
