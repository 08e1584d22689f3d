/*
 * Shows the contents of a random-box egg, lets the player share it, and credits the rewards to the
 * profile. SetValues fills up to three icon/text slots, first from the box contents and then from
 * its bonuses, and resets the share toggle to on. Bonuses are credited at once in SetValues, while
 * the currency and life contents are credited in Hide. ShareClick either opens the invite window
 * and posts to the social network, closing this window only once the invite window hides, or
 * closes it straight away when sharing is switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;
using UserData;
using System;
using GameData.Progress;

public class ShareEggWindow : Interface.Part
{
    [SerializeField]
    private Text[] m_description = new Text[3];

    [SerializeField]
    private Image[] m_icon = new Image[3];

    [SerializeField]
    private GameObject m_sendButton;

    [SerializeField]
    private GameObject m_noSendButton;

    [SerializeField]
    private Toggle m_toggle;

    [SerializeField]
    private GameObject m_coupon;

    /// <summary>
    /// Stored by SetValues and read by AddEggContents during Hide, so SetValues must run before the
    /// window is hidden.
    /// </summary>
    private RandomBoxConfig m_config;

    /// <summary>
    /// Follows the toggle and decides whether ShareClick shares or just closes the window.
    /// </summary>
    private bool m_fbEnable = true;

	public override void Show ()
	{
        base.Show();
	}

    public void SetValues(RandomBoxConfig config)
    {
        m_config = config;
        // Next free display slot, shared by both loops, so the number of positive contents plus
        // positive bonuses must not exceed the slot count.
        int index = 0;

        var types = (RandomBoxContentType[])Enum.GetValues(typeof(RandomBoxContentType));
        // Contents is positional: entry i belongs to the i-th value of RandomBoxContentType in
        // Enum.GetValues order, so it needs no more entries than the enum has.
        for (int i = 0; i < config.Contents.Length; i++)
        {
            if (config.Contents[i] > 0)
            {
                switch (types[i])
                {
                    case RandomBoxContentType.Keys:
                        m_icon[index].sprite = Interface.Inst.Icons.GetSprite(Currency.Keys);
                        break;
                    case RandomBoxContentType.Life:
                        m_icon[index].sprite = Interface.Inst.Icons.LifeSprite;
                        break;
                    case RandomBoxContentType.Money:
                        m_icon[index].sprite = Interface.Inst.Icons.GetSprite(Currency.Coins);
                        break;
                }
                m_description[index].text = config.Contents[i].ToString();
                m_icon[index].gameObject.SetActive(true);
                index++;
            }
        }

        m_coupon.SetActive(config.RealGiftCoupon);

        var bonusTypes = (BonusType[])Enum.GetValues(typeof(BonusType));
        for (int i = 0; i < config.BonusContents.Length; i++)
        {
            if (config.BonusContents[i] > 0)
            {
                // Bonuses go into the profile here, while the box contents are granted later in
                // Hide.
                ProfileWrapper.Inst.Bonuses.AddBonus(bonusTypes[i], config.BonusContents[i]);
                m_description[index].text = config.BonusContents[i].ToString();
                m_icon[index].sprite = Interface.Inst.Icons.GetSprite(bonusTypes[i]);
                
                m_icon[index].gameObject.SetActive(true);
                index++;
            }
        }



        // Empties the unused slots; for example, Contents {0, 5, 2} with no bonuses fills slots 0
        // and 1 and clears slot 2.
        for (; index < m_icon.Length; index++)
        {
            m_description[index].text = string.Empty;
            m_icon[index].gameObject.SetActive(false);
        }

        // Each new egg starts with sharing on, and the buttons are synced directly through
        // OnToggleClick.
        m_toggle.isOn = true;
        OnToggleClick(m_toggle.isOn);
    }

    private void AddEggContents()
    {
        var types = (RandomBoxContentType[])Enum.GetValues(typeof(RandomBoxContentType));
        for (int i = 0; i < m_config.Contents.Length; i++)
        {
            if (m_config.Contents[i] > 0)
            {
                switch (types[i])
                {
                    case RandomBoxContentType.Keys:
                        ProfileWrapper.Inst.Wallet[Currency.Keys] += m_config.Contents[i];
                        // Records each gain for analytics with "Egg" as its source.
                        PuzzleAnalyticsManager.Inst.RewardGain("Medals", "Currency", m_config.Contents[i], "Egg");
                        break;
                    case RandomBoxContentType.Life:
                        ProfileWrapper.Inst.Lives.AddLives(UserData.Progress.LiveType.FromEgg, m_config.Contents[i]);
                        PuzzleAnalyticsManager.Inst.RewardGain("Lives", "Lives", m_config.Contents[i], "Egg");
                        break;
                    case RandomBoxContentType.Money:
                        ProfileWrapper.Inst.Wallet[Currency.Coins] += m_config.Contents[i];
                        PuzzleAnalyticsManager.Inst.RewardGain("Coins", "Currency", m_config.Contents[i], "Egg");
                        break;
                }
            }
        }
    }

    public void ShareClick()
    {
        if (m_fbEnable)
        {
            Interface.Inst.InviteWindow.Show();
            Interface.Inst.InviteWindow.Init(SocialItemType.Egg, true, false, true);
            // Once the invite window closes, the handler closes this window, which grants the
            // rewards.
            Interface.Inst.InviteWindow.OnHideFinish += OnInviteHideFinishHandler;

            // The share image depends on the platform type of the active social network.
            string image = BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].EggImage;
            // Posts a story where the network supports it, and otherwise a message with the
            // localized egg text.
            if (MainManager.Inst.SocialManager.Network.Can(SocialNetwork.SocialPossibility.PostStory))
            {
                MainManager.Inst.SocialManager.PostStory("get", "egg", image, true);
            }
            else
            {
                MainManager.Inst.SocialManager.PostMessage(LocalizationManager.Instance.GetString("fb_egg_descr"), image, "egg");
            }
        }
        else
        {
            Hide();
        }
    }

    public void OnToggleClick(bool val)
    {
        m_fbEnable = val;

        m_sendButton.SetActive(val);
        m_noSendButton.SetActive(!val);
    }

    private void OnInviteHideFinishHandler()
    {
        // Unsubscribes first, so later closes of the shared invite window do not hide this window
        // again.
        Interface.Inst.InviteWindow.OnHideFinish -= OnInviteHideFinishHandler;
        Hide();
    }

    public override void Hide()
    {
        // Every Hide grants the egg contents, on both the share path and the no-share path.
        AddEggContents();
        base.Hide();
    }
}
