/*
 * Shows a Facebook login button and a bonus-money label, kept in step with the social manager's
 * login state. Start applies the current state and subscribes to login and logout events, and
 * OnDestroy removes the same handlers. A click passes the login call to
 * InternetConnection.CheckAndDo.
 */
using UnityEngine;
using UnityEngine.UI;

public class CafeFacebookButton : MonoBehaviour 
{
    [SerializeField] private GameObject m_button;
    [SerializeField] private GameObject m_bonusMoneyBlock;
    [SerializeField] private Text m_bonusMoney;
    
    private void Start()
    {
        // The button stays hidden until the login state below is known.
        m_button.SetActive(false);

        DisplayFacebookButton(MainManager.Inst.SocialManager.Network.IsLoggedIn);

        MainManager.Inst.SocialManager.OnLogin += OnLoginHandler;
        MainManager.Inst.SocialManager.OnLogout += OnLogoutHandler;
    }
    

    public void FacebookButtonClick()
    {
        InternetConnection.CheckAndDo(() =>
        {
            MusicManager.Inst.ButtonClick();
            MainManager.Inst.SocialManager.Login(false, null);
        });
    }

    private void DisplayFacebookButton(bool isLoggedIn)
    {
        // The button shows only while logged out.
        m_button.SetActive(!isLoggedIn);

        // The bonus block follows the profile flag, not the login state, so it can stay visible
        // while the button is hidden.
        bool isDisplayBonus = !ProfileWrapper.Inst.FacebookConnected;
        m_bonusMoneyBlock.SetActive(isDisplayBonus);
        if (isDisplayBonus)
            m_bonusMoney.text = BalanceWrapper.Inst.Settings.General.FacebookLoginBonusMoney.ToString();
    }

    private void OnLoginHandler()
    {
        DisplayFacebookButton(true);
    }

    private void OnLogoutHandler()
    {
        DisplayFacebookButton(false);
    }

    private void OnDestroy()
    {
        // Removing the handlers stops the social manager from calling into this destroyed
        // component.
        MainManager.Inst.SocialManager.OnLogin -= OnLoginHandler;
        MainManager.Inst.SocialManager.OnLogout -= OnLogoutHandler;
    }
}
