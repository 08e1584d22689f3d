/*
 * Announces a newly gained cafe item. The caller sets the static m_item before Show. Show waits
 * one frame, then fills in the name, description and icon from the item's config and bundle, makes
 * the item unclickable in the cafe, and chooses between the share and get buttons. Share posts to
 * the social network after a successful login. Both buttons end in HideAndShowEffects, which plays
 * the star effect, starts the cafe placement animation, closes the popup and grants the reward.
 * The animator stays paused except while StopParticle runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GetItemPopup : Popup
{
    [SerializeField]
    Text m_name;
    [SerializeField]
    Text m_description;
    [SerializeField]
    Image m_icon;
    [SerializeField]
    ParticleSystem m_iconStarParticle;
	[SerializeField]
	private Animator m_animator;
    [SerializeField]
    GameObject m_shareButton;
    [SerializeField]
    GameObject m_getButton;
    [SerializeField]
    Toggle m_toggle;

    /// <summary>
    /// Static, so it is shared by all instances and must be assigned before Show runs. Every step
    /// here reads its Config.
    /// </summary>
    public static UserData.Progress.Item m_item { get; set; }

    /// <summary>
    /// Mirrors the toggle and decides whether Share posts to the network or only closes the popup.
    /// </summary>
    bool m_facebookEnabled;
	/// <summary>
	/// Guards against running the placement animation and reward twice if both buttons, or repeated
	/// clicks, reach HideAndShowEffects.
	/// </summary>
	bool m_placeItemCoroutineStarted;

    public override void Show()
    {
        // The star particle stays hidden until the popup is dismissed.
        m_iconStarParticle.gameObject.SetActive(false);
        base.Show();
        StartCoroutine(ShowCoroutine());
    }

    private IEnumerator ShowCoroutine()
    {
        // Waits one frame after base.Show before the content is activated and filled in.
        yield return null;
        m_content.gameObject.SetActive(true);

        MusicManager.Inst.PlayOneShot(CafeSoundType.SomethingNew);
        MusicManager.Inst.PlayOneShot(CafeSoundType.NewDeviceVoice);

        m_name.text = LocalizationManager.Instance.GetString(m_item.Config.Name);
        m_description.text = LocalizationManager.Instance.GetString(m_item.Config.Description);;
        ItemBundle itemBundle = DataManager.GetBundleByGuid<ItemBundle>(m_item.Config.Guid);
		
		m_icon.sprite = itemBundle.PopupIcon;
        m_icon.transform.localPosition = itemBundle.LocalPos;
        m_icon.transform.localScale = itemBundle.LocalScale;
        m_icon.enabled = true;

        Debug.Log("Set Clickable -- >> " + m_item.Config.Name);

        // Turns clicking off on this item in the cafe while the popup is open.
        GameManager.Inst.Cafe.SetClicable(false, m_item);
        // Freezes the animator until StopParticle lets it run during dismissal.
        m_animator.speed = 0;
		// Clears the first-dismissal guard so each showing can grant the reward once.
		m_placeItemCoroutineStarted = false;

        // Offline, the share option is removed, leaving only the get button.
        if (!InternetConnection.IsAvailable || ClientManager.Inst.WorkOffline)
        {
            m_toggle.isOn = false;
            m_toggle.gameObject.SetActive(false);

            m_shareButton.SetActive(false);
            m_getButton.SetActive(true);
        }
        else
        {
            m_toggle.isOn = false;
        }

        // The toggle starts off on both paths, so this always shows the get button and clears
        // m_facebookEnabled.
        FacebookToggleClick(m_toggle.isOn);
    }

    public void HideAndShowEffects()
    {
        // Hides the popup icon so the placement animation, which starts from its world position,
        // appears to take its place.
        m_icon.enabled = false;

        StartCoroutine(StopParticle());
		bool firstDismissal = !m_placeItemCoroutineStarted;
		if(!m_placeItemCoroutineStarted)
		{
			GameManager.Inst.Cafe.StartCoroutine(GameManager.Inst.Cafe.PlaceItemAnimation(m_item, m_icon.transform.position));
			m_placeItemCoroutineStarted = true;
		}
        HideOk();

        // The reward is granted only on the first call, like the placement animation.
        if (firstDismissal)
        {
            GeneralRewardExtension.GetReward(m_item.Config.Reward);
            DeviceCtrl.I.ShowGetRewardWindow(m_item.Config.Reward, "buy_device");
        }
    }

    public void FacebookToggleClick(bool on)
    {
        m_facebookEnabled = on;

        if (on)
        {
            m_getButton.SetActive(false);
            m_shareButton.SetActive(true);
            
        }
        else
        {
            m_getButton.SetActive(true);
            m_shareButton.SetActive(false);
        }
    }

    public void Share()
    {
        if (m_facebookEnabled)
        {
            // The item is granted only after a successful login; on any other result the popup
            // stays open.
            MainManager.Inst.SocialManager.Login(true, res =>
            {
                if (res == SocialLoginResult.Success)
                {
                    const string socialTag = "new_device";
                    // The image link is looked up by item config in the current platform's
                    // settings.
                    string url = BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].DevicessUrls[m_item.Config];

                    // Uses a story post with title, description and image when the network
                    // supports it, and a plain message with the same link otherwise.
                    if (MainManager.Inst.SocialManager.Network.Can(SocialNetwork.SocialPossibility.PostStory))
                    {
                        MainManager.Inst.SocialManager.PostStoryAndObject("buy", "device", 
                        new System.Collections.Generic.Dictionary<string, string>()
                        { 
                            { "title", string.Format(LocalizationManager.Instance.GetString("fb_device_title"), LocalizationManager.Instance.GetString(m_item.Config.Name)) }, 
                            { "description", LocalizationManager.Instance.GetString("fb_device_description") }, 
                            { "image", url } 
                        }, true);
                    }
                    else
                    {
                        MainManager.Inst.SocialManager.PostMessage(LocalizationManager.Instance.GetString("fb_device_title"), url, socialTag);
                    }
                
                    HideAndShowEffects();
                }
            });       
        }
        else
        {
            HideAndShowEffects();
        }      
    }

    private IEnumerator StopParticle()
    {
		m_animator.speed = 1;
		// Moves the particle under the cafe transform while it plays, then after one start
		// lifetime puts it back under this popup and pauses the animator again.
		m_iconStarParticle.transform.SetParent(GameManager.Inst.Cafe.Transform);
        m_iconStarParticle.gameObject.SetActive(true);
        yield return new WaitForSeconds(m_iconStarParticle.startLifetime);
        m_iconStarParticle.gameObject.SetActive(false);
        m_iconStarParticle.transform.SetParent(transform);
		m_animator.speed = 0;
    }
}
