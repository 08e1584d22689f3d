using GameData.Settings.Configs;
using UnityEngine;

/// <summary>
/// A café skin card of the shop. A skin opens at its star; choosing an open one puts it on the
/// café and refreshes the skin cards.
/// </summary>
public class ShopItemSkin : ShopItem
{
    [SerializeField]
    private GameObject m_selected;

    private SkinConfig m_config;

    public void SetItem(SkinConfig config)
    {
        m_config = config;
        bool available = ProfileWrapper.Inst.Stars.CurrentStar >= config.AvailableFromStar;

        m_boughtName.text = LocalizationManager.Instance.GetString(config.Name);
        m_description.text = LocalizationManager.Instance.GetString(config.Description);
        m_icon.sprite = DataManager.GetBundleByGuid<SkinBundle>(config.Guid).Icon;
        m_icon.color = available ? Color.white : Color.gray;

        m_selected.SetActive(ProfileWrapper.Inst.CafeSkin == config.Guid);
        m_buyButton.gameObject.SetActive(available && ProfileWrapper.Inst.CafeSkin != config.Guid);
        m_closeDescription.gameObject.SetActive(!available);
    }

    public void OnClick()
    {
        GameManager.Inst.Cafe.ApplySkin(m_config);
        Interface.Inst.GameShop.ShowSkines(false);
    }
}
