/*
 * Shows the delivery state of one real-world gift in the postbox and handles its button. Init
 * picks the icon by the gift's action. It then either marks the gift as needing address data right
 * away, when the current address has no zip code, or shows a waiting title and asks the client
 * manager for the purchase status. The status handler sets the title and button, closing the
 * postbox resets the view to the waiting title, and ButtonClick acts on the last status received.
 */
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;

using PurchaseStatus = Network.Puzzle.Types.PurchaseStatus;

public class PostboxWindowRealGiftMessageElement : MonoBehaviour, IPostWindowMessageElement {
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_buttonText;

    [SerializeField]
    private GameObject m_button;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Sprite m_defaultSprite;

    [SerializeField]
    private Sprite m_valentineSprite;

    private PurchaseStatus m_status;

    /// <summary>
    /// True while the waiting title is shown, so repeated resets do nothing until a status arrives
    /// and clears it.
    /// </summary>
    private bool m_default;

    private RealGiftData m_realGift;

    public void Init(RealGiftData realGift) {
        m_realGift = realGift;
        // Any action containing "Valentine" gets the valentine icon; all others get the default
        // one.
        if (m_realGift.Action.Contains("Valentine")) {
            m_icon.sprite = m_valentineSprite;
        } else {
            m_icon.sprite = m_defaultSprite;
        }
        
        if (string.IsNullOrEmpty(ProfileWrapper.Inst.Addresses.CurrentAddress.ZipCode)) {
            OnPurchaseStatusHandler(PurchaseStatus.NeedClarification);
        } else {
            SetToDefault();
            // The handler is subscribed before the request, so a status raised during the call is
            // still caught.
            ClientManager.Inst.OnPurchaseStatus += OnPurchaseStatusHandler;
            ClientManager.Inst.UpdatePurchaseStatus(realGift.PurchaseId);
        }

        // Each close of the postbox returns this entry to the waiting view.
        Interface.Inst.PostboxWindow.OnHideFinish += PostboxClosedHandler;
    }

    private void PostboxClosedHandler() {
        SetToDefault();
    }
    
    private void SetToDefault() {
        if (!m_default) {
            m_button.SetActive(false);
            m_title.text = LocalizationManager.Instance.GetString("rg_upd_status_t");
            m_default = true;
        }
    }

    /// <summary>
    /// Statuses other than the three listed still clear m_default and are stored, but the view is
    /// left unchanged.
    /// </summary>
    private void OnPurchaseStatusHandler(PurchaseStatus status) {
        m_default = false;
        m_status = status;
        switch (m_status) {
            case PurchaseStatus.Processing:
                m_button.SetActive(false);
                m_title.text = LocalizationManager.Instance.GetString("rg_proc_t");
                break;
            case PurchaseStatus.NeedClarification:
                m_button.SetActive(true);
                m_title.text = LocalizationManager.Instance.GetString("rg_data_t");
                m_buttonText.text = LocalizationManager.Instance.GetString("rg_data_but");
                break;
            case PurchaseStatus.Confirmed:
                m_button.SetActive(true);
                m_title.text = LocalizationManager.Instance.GetString("rg_sent_t");
                m_buttonText.text = LocalizationManager.Instance.GetString("rg_sent_but");
                break;
        }
    }

    public void ButtonClick() {
        Interface.Inst.PostboxWindow.Hide();
        // The postbox is hidden first. Statuses other than these two do nothing further.
        switch(m_status) {
            case PurchaseStatus.NeedClarification:
                PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.AddressVerificationPopup, null);
                break;
            case PurchaseStatus.Confirmed:
                PuzzleAnalyticsManager.Inst.ReceiveRealGift(m_realGift);
                // A confirmed gift is reported to analytics and then dropped from the waiting
                // list.
                ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList.Remove(m_realGift);
                break;
        }
    }
}
