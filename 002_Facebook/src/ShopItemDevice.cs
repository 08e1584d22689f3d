using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// A café device card of the shop: name, description, icon and key price. An available device
/// can be bought while the keys suffice; a locked one tells from which level it comes.
/// </summary>
public class ShopItemDevice : ShopItem
{
    [SerializeField]
    private Text m_price;

    private ItemConfig m_config;

    public void SetItem(ItemConfig config)
    {
        m_config = config;
        Item item = ProfileWrapper.Inst.Items[config];
        ItemBundle bundle = DataManager.GetBundleByGuid<ItemBundle>(config.Guid);
        bool available = item.Status == ItemStatus.Available;

        m_boughtName.text = LocalizationManager.Instance.GetString(config.Name);
        m_description.text = LocalizationManager.Instance.GetString(config.Description);
        m_icon.sprite = item.Status == ItemStatus.NotAvailable ? bundle.NotBoughtIcon : bundle.Icon;
        m_price.text = config.Price.ToString();

        m_buyButton.gameObject.SetActive(available);
        m_buyButton.interactable = ProfileWrapper.Inst.Wallet.HasMoneyForPrice(Currency.Keys, config.Price);
        m_closeDescription.gameObject.SetActive(item.Status == ItemStatus.NotAvailable);
        m_closeDescription.text = LocalizationManager.Instance.GetString("available_from_level")
            .Replace("{0}", config.AvailableFromLevel.ToString());
    }

    /// <summary>
    /// The buy button: the profile takes the keys and marks the device bought, which closes the
    /// shop; the café then places it.
    /// </summary>
    public void OnClick()
    {
        if (ProfileWrapper.Inst.BuyItem(m_config))
        {
            ProfileWrapper.Save();
        }
    }
}
