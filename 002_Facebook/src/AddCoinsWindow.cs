/*
 * Popup that shows a coin count; SetCoins fills the number and picks one of two localized
 * descriptions.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно добавление монет при входе с ФБ.
/// </summary>
public class AddCoinsWindow : SystemUI.Popup
{
    [SerializeField]
    private Text m_coinsCount = null;

    [SerializeField]
    private Text m_description = null;

    public void SetCoins(int count, bool fb = false)
    {
        this.m_coinsCount.text = count.ToString();

        // The default call uses the generic coin text, and passing true uses the login coin text.
        if (!fb)
            this.m_description.text = LocalizationManager.Instance.GetString("add_coins_text");
        else
            this.m_description.text = LocalizationManager.Instance.GetString("add_fb_login_coins_text");
    }
}
