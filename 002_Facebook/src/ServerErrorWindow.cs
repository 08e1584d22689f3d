/*
 * Error popup whose localized message is a format string; each Show puts the current social
 * platform's localized name into it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно с ошибкой сервера.
/// </summary>
public class ServerErrorWindow : SystemUI.Popup
{
    [SerializeField]
    private Text m_errorLabel = null;
    
    [SerializeField]
    private string m_errorKey = string.Empty;

    public override void Show()
    {
        base.Show();

        string error = LocalizationManager.Instance.GetString(m_errorKey);
        // The platform's lookup key is its enum name in lower case.
        string social = LocalizationManager.Instance.GetString(MainManager.Inst.SocialManager.Network.PlatformType.ToString().ToLower());
        m_errorLabel.text = string.Format(error, social);
    }
}
