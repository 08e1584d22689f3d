/*
 * Fills a purchase result popup's icon and title, and shows a bonus label such as "x1.5" only when
 * the coefficient exceeds 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseResultPopup : Popup {
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_bonusText;

    [SerializeField]
    private Image m_icon;

    public void Init(Sprite sprite, string title, float bonusCoef) {

        m_icon.sprite = sprite;
        m_title.text = title;
        m_bonusText.gameObject.SetActive(bonusCoef > 1);
        m_bonusText.text = "x" + bonusCoef;
    }
}
