/*
 * Shows the first configured help pack with its non-zero bonuses, its bundle icon and its cost,
 * and buys it on click. Show must run before OnClick, because OnClick reads the pack that Show
 * stored in m_bonuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuyHelpPackPopup : Popup
{
    [SerializeField]
    private Button m_button;

    [SerializeField]
    private Text m_cost;

    [SerializeField]
    private List<Text> m_amount = new List<Text>();

    [SerializeField]
    private List<Image> m_icon = new List<Image>();
    [SerializeField]
    private Image m_image;

    private UserData.Settings.ShopSettings.BonusesHelpPack m_bonuses;

    public override void Show()
    {
        base.Show();
        bool haveIntetnetConnection = InternetConnection.IsAvailable;
        // Without a connection the popup closes at once, but the code below still fills its
        // contents.
        if (!haveIntetnetConnection)
        {
            HideOk();
        }
        m_button.enabled = haveIntetnetConnection;

        m_bonuses = BalanceWrapper.Inst.Settings.General.ShopSettings.BonusesHelpPacks[0];

        // Bonuses with a zero amount are dropped. The rest fill the icon and amount slots in
        // order, so m_icon and m_amount need at least that many entries; an amount of 3 shows as
        // "x3".
        var packs = m_bonuses.HelpBonusesPack.FindAll(c => c.Amount != 0).ToList();

        if (packs.Count == 0)
            throw new Exception("Help pack cannot be empty");

        // Every icon starts hidden, so slots past the last bonus stay hidden.
        m_icon.ForEach(c => c.gameObject.SetActive(false));
        for (int i = 0; i < packs.Count; i++)
        {
            var item = packs[i];
            m_icon[i].gameObject.SetActive(true);
            m_icon[i].sprite = SingleBehaviour<Interface>.Inst.Icons.GetSprite(item.Type);
            m_amount[i].text = "x" + item.Amount;
        }
        m_image.sprite = DataManager.GetBundleByGuid<BonusBundle>(m_bonuses.Guid).Icon;
        m_cost.text = m_bonuses.Cost.ToString();
    }

    public void OnClick()
    {
        // The pack cost is priced in Currency.Coins.
        var money = new UserData.Settings.Money(UserData.Settings.Currency.Coins);
        money.Count = m_bonuses.Cost;

        ProfileWrapper.Inst.Wallet.HasMoneyForPrice(money);

        // Buys the stored pack through the profile and then closes the popup.
        ProfileWrapper.Inst.BuyBonusesHelpPack(m_bonuses);
        HideOk();
    }
}
