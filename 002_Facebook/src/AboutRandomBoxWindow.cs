using System;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// Shows a random box's contents and pays them out. SetValues fills the icon and text slots and
/// credits bonuses at once, while Close (also reached through Hide) credits keys, lives, coins and
/// the gift coupon from the stored config.
/// </summary>
public class AboutRandomBoxWindow : Interface.Part
{
	[SerializeField]
	private GameObject m_coupon;
	[SerializeField]
	private Text[] m_description = new Text[3];
	[SerializeField]
	private Image[] m_icon = new Image[3];

    /// <summary>
    /// Kept for Close, which reads it, so SetValues must run before Close or Hide.
    /// </summary>
    private RandomBoxConfig m_config;
    
    private bool m_getAll = true;
	
	public void SetValues(RandomBoxConfig config)
	{
        m_config = config;
        // Re-arms the payout so the next Close credits this config.
        m_getAll = true;
        
		// Next free display slot. Content and bonus entries share the slots, with bonuses placed
		// after the contents.
		int index = 0;
		RandomBoxContentType[] types = (RandomBoxContentType[])Enum.GetValues(typeof(RandomBoxContentType));
		
		// Contents is matched to enum values by position: Contents[i] belongs to the i-th declared
		// RandomBoxContentType. For Contents {0, 2, 50}, slot 0 gets the second type's sprite and
		// "2", and slot 1 gets the third type's sprite and "50".
		for (int i = 0; i < config.Contents.Length; i++)
		{
			if (config.Contents[i] > 0)
			{
                switch (types[i])
                {
                case RandomBoxContentType.Keys:
                    m_icon[index].sprite = SingleBehaviour<Interface>.Inst.Icons.GetSprite(Currency.Keys);
                    break;
                case RandomBoxContentType.Life:
                    m_icon[index].sprite = SingleBehaviour<Interface>.Inst.Icons.LifeSprite;
                    break;
                case RandomBoxContentType.Money:
                    m_icon[index].sprite = SingleBehaviour<Interface>.Inst.Icons.GetSprite(Currency.Coins);
                    break;
                }

				m_description[index].text = config.Contents[i].ToString();
				m_icon[index].gameObject.SetActive(true);
				index++;
			}
		}
	
        m_coupon.SetActive(config.RealGiftCoupon);
       
		// BonusContents is matched to BonusType by the same positional rule.
		var bTypes = (GameData.Progress.BonusType[])Enum.GetValues(typeof(GameData.Progress.BonusType));
		for (int i = 0; i < config.BonusContents.Length; i++)
		{
			if (config.BonusContents[i] > 0)
			{
				// Bonuses are credited here, when the window is filled, not in Close, so m_getAll
				// does not guard them.
				ProfileWrapper.Inst.Bonuses[bTypes[i]].Count += config.BonusContents[i];
				m_description[index].text = config.BonusContents[i].ToString();
				m_icon[index].sprite = SingleBehaviour<Interface>.Inst.Icons.GetSprite(bTypes[i]);
				m_icon[index].gameObject.SetActive(true);
				index++;
			}
		}
	}
	
	public override void Hide()
	{
        // Close runs before the base hide, so dismissing the window through Hide still pays out
        // the contents.
        Close();
		base.Hide();
	}

    public void Close()
    {
        // The flag limits the payout to once per egg shown, so Hide after an explicit Close credits
        // nothing more.
        if (m_getAll)
        {
            m_getAll = false;
            RandomBoxContentType[] types = (RandomBoxContentType[])Enum.GetValues(typeof(RandomBoxContentType));

            for (int i = 0; i < m_config.Contents.Length; i++)
            {
                if (m_config.Contents[i] > 0)
                {
                    switch (types[i])
                    {
                        case RandomBoxContentType.Keys:
                            ProfileWrapper.Inst.Wallet[Currency.Keys] += m_config.Contents[i];
							PuzzleAnalyticsManager.Inst.RewardGain("Medals", "Currency", m_config.Contents[i], "Egg");
                            break;
                        case RandomBoxContentType.Life:
                            ProfileWrapper.Inst.Lives.AddLives(LiveType.FromEgg, m_config.Contents[i]);
                            PuzzleAnalyticsManager.Inst.RewardGain("Lives", "Lives", m_config.Contents[i], "Egg");
                            break;
                        case RandomBoxContentType.Money:
                            ProfileWrapper.Inst.Wallet[Currency.Coins] += m_config.Contents[i];
                            PuzzleAnalyticsManager.Inst.RewardGain("Coins", "Currency", m_config.Contents[i], "Egg");
                            break;
                    }
                }
            }

            // The coupon action starts only together with the content payout, at most once per
            // SetValues.
            if (m_config.RealGiftCoupon)
            {
                ProfileWrapper.Inst.RealGiftsData.StartRealGiftAction();
            }
        }
    }
}
