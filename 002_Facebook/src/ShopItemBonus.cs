/*
 * Fills one bonus entry in the shop from its BonusSettings and its shop entry. The name and
 * description come from localization, and the icon comes from the bundle found by the shop entry's
 * Guid. The buy button and price appear only once the player's level index reaches the bonus's
 * AvailableFrom. Clicking opens the bonus shop window for that bonus type.
 */
using System;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using UserData.Settings;

public class ShopItemBonus : ShopItem
{
    [SerializeField]
    private Text m_price;

    private bool m_loading;

    private UserData.Progress.Item m_item;
    private BonusSettings m_config;

    private Transform m_transform;
    public void SetItem(BonusSettings config, ShopSettings.BonusShopItem shopConfig)
    {
        // A null config marks an empty slot: only the "more items soon" text is set, and
        // shopConfig is not read.
        if (config != null)
        {
            m_config = config;
            BonusBundle bundle = DataManager.GetBundleByGuid<BonusBundle>(shopConfig.Guid);

            m_boughtName.text = LocalizationManager.Instance.GetString(m_config.Name);
            m_description.text = LocalizationManager.Instance.GetString(m_config.Description);
            m_icon.sprite = bundle.Icon;

            // Example: AvailableFrom 5 unlocks the entry at current level index 5 or above. At
            // index 4 the entry is greyed and the hint shows 5 in place of {0}.
            switch (m_config.AvailableFrom <= ProfileWrapper.Inst.Levels.CurrentIndex)
            {
                case true:
                    m_buyButton.gameObject.SetActive(true);
                    m_closeDescription.gameObject.SetActive(false);
                    m_icon.color = Color.white;
										m_price.text = shopConfig.Cost.ToString();
                    break;
                case false:
                    m_buyButton.gameObject.SetActive(false);
                    m_closeDescription.gameObject.SetActive(true);
                    // The replace bonus (the pepper) gets its own unavailable text instead of the level hint.
                    if (config.BonusType == BonusType.ReplaceBonus)
                    {
                        m_closeDescription.text =
                            LocalizationManager.Instance.GetString("game_shop_switch_not_avaliable");
                    }
                    else
                    {
                        m_closeDescription.text = LocalizationManager.Instance.GetString("available_from_level")
                            .Replace("{0}", config.AvailableFrom.ToString());
                    }
                    
                    m_icon.color = Color.gray;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            m_config = config;
            m_description.text = LocalizationManager.Instance.GetString("more_items_soon");
        }
    }

    /// <summary>
    /// Opens the bonus shop window for this entry's bonus type, so SetItem must have stored a
    /// config first.
    /// </summary>
    public void OnClick()
    {
        Interface.Inst.BonusShopWindow.Show(m_config.BonusType);
    }
}
