using System.Linq;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

/// <summary>
/// Sells one bonus type for coins: the shop's pack of that bonus (amount and cost from the shop
/// settings). Without enough coins nothing is bought and the no-money hint shows.
/// </summary>
public class BonusShopWindow : Interface.Part
{
    [SerializeField] private Image m_icon;
    [SerializeField] private Text m_amount;
    [SerializeField] private Text m_cost;
    [SerializeField] private GameObject m_noMoney;

    private ShopSettings.BonusShopItem m_item;

    public void Show(BonusType type)
    {
        m_item = BalanceWrapper.Inst.Settings.General.ShopSettings.Bonuses.First(s => s.Type == type);
        m_icon.sprite = DataManager.GetBundleByGuid<BonusBundle>(m_item.Guid).Icon;
        m_amount.text = "x" + m_item.Amount;
        m_cost.text = m_item.Cost.ToString();
        m_noMoney.SetActive(false);

        base.Show();
    }

    /// <summary>
    /// The buy button: the profile adds the bonuses and takes the coins only when it has them.
    /// </summary>
    public void BuyClick()
    {
        if (ProfileWrapper.Inst.BuyBonuses(m_item))
        {
            ProfileWrapper.Save();
            Hide();
        }
        else
        {
            m_noMoney.SetActive(true);
        }
    }
}
