using System.Linq;
using UnityEngine;
using UserData.Settings;

/// <summary>
/// The special offer pack on its own: the offer the player has now, sold through the store like
/// the shop's packs. The item shows nothing while no offer is available.
/// </summary>
public class SpecialOfferBeginnerPackWindow : Interface.Part
{
    [SerializeField] private InappShopWindowItem m_item;

    public override void Show()
    {
        base.Show();

        string key = ProfileWrapper.Inst.PurchasesData.SpecialOfferType;
        OfferInappSettings offer = BalanceWrapper.Inst.Settings.General.InappsSettings.OfferInapps.FirstOrDefault(a => a.Key == key);
        IapWrapper.Instance.GetProductsInfo(products =>
        {
            InappProduct product = products.FirstOrDefault(a => a.ProductId == key);
            m_item.gameObject.SetActive(offer != null && product != null);
            if (offer != null && product != null)
            {
                m_item.Init(offer, product, null, InternetConnection.IsAvailable, true);
            }
        });
    }
}
