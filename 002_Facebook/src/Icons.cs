/*
 * Maps sprites set in the inspector to game values: a single life sprite, one sprite per currency,
 * one per bonus type, and a set of icons plus an outline colour per social platform. Each lookup
 * scans its serialized list with List.Find, so the first entry that matches the key wins and later
 * duplicates are ignored. A key with no entry throws an Exception naming that key rather than
 * returning null. The four social getters read the current platform from
 * MainManager.Inst.SocialManager.Network at the moment of the call, so they follow whichever
 * network is active then.
 */
using System;
using System.Collections.Generic;
using Core.Types;
using UnityEngine;
using UserData.Settings;

public class Icons : Bundle
{
	[Serializable]
	private class CurrencyIcon
	{
		[SerializeField]
		private Sprite m_sprite;

		[SerializeField]
		private Currency m_currency;

		public Sprite Sprite
		{
			get
			{
				return this.m_sprite;
			}
		}

		public Currency Currency
		{
			get
			{
				return this.m_currency;
			}
		}
	}

	[Serializable]
	private class BonusIcon
	{
		[SerializeField]
		private Sprite m_sprite;

		[SerializeField]
		private GameData.Progress.BonusType m_bonusType = GameData.Progress.BonusType.OneTypeKiller;

		public Sprite Sprite
		{
			get
			{
				return this.m_sprite;
			}
		}

		public GameData.Progress.BonusType BonusType
		{
			get
			{
				return this.m_bonusType;
			}
		}
	}

	[Serializable]
	private class SocialIcons
	{
		[SerializeField]
		private Sprite m_mainIcon;

		[SerializeField]
		private Sprite m_buttonIcon;

		[SerializeField]
		private Sprite m_settingsIcon;

		[SerializeField]
		private PlatformType m_platform;

		/// <summary>
		/// Green is only the starting value for rows added in the inspector.
		/// </summary>
		[SerializeField]
		private Color m_outlineColor = Color.green;

		public Sprite MainIcon
		{
			get
			{
				return this.m_mainIcon;
			}
		}

		public Sprite ButtonIcon
		{
			get
			{
				return this.m_buttonIcon;
			}
		}

		public Sprite SettingsIcon
		{
			get
			{
				return this.m_settingsIcon;
			}
		}

		public Color OutlineColor
		{
			get
			{
				return this.m_outlineColor;
			}
		}

		public PlatformType Platform
		{
			get
			{
				return this.m_platform;
			}
		}
	}

	[SerializeField]
	private Sprite m_lifeSprite;

	[SerializeField]
	private List<CurrencyIcon> m_currencyIcons = new List<CurrencyIcon>();

	[SerializeField]
	private List<BonusIcon> m_bonusIcons = new List<BonusIcon>();

	[SerializeField]
	private List<SocialIcons> m_socialIcons = new List<SocialIcons>();

	public Sprite LifeSprite
	{
		get
		{
			return this.m_lifeSprite;
		}
	}

	/// <summary>
	/// Linear search over m_currencyIcons; if two rows share a currency, the earlier row's sprite
	/// is returned.
	/// </summary>
	public Sprite GetSprite(Currency currency)
	{
		CurrencyIcon currencyIcon = this.m_currencyIcons.Find((CurrencyIcon c) => c.Currency == currency);
		if (currencyIcon == null)
		{
			throw new Exception("Setups sprite for currence '" + currency + "' in 'interface' prefab!");
		}
		return currencyIcon.Sprite;
	}

	public Sprite GetSprite(GameData.Progress.BonusType bonusType)
	{
		BonusIcon bonusIcon = this.m_bonusIcons.Find((BonusIcon c) => c.BonusType == bonusType);
		if (bonusIcon == null)
		{
			throw new Exception("Setups sprite for currence '" + bonusType + "' in 'interface' prefab!");
		}
		return bonusIcon.Sprite;
	}

	/// <summary>
	/// The platform is looked up on every call and not cached, so switching networks changes the
	/// result without rebuilding this bundle.
	/// </summary>
	public Sprite GetSocialMainIcon()
	{
		PlatformType platformType = MainManager.Inst.SocialManager.Network.PlatformType;
		SocialIcons socialIcons = this.m_socialIcons.Find((SocialIcons c) => c.Platform == platformType);
		if (socialIcons == null)
		{
			throw new Exception("Setups sprite for MainIcon '" + platformType + "' in 'icons' prefab!");
		}
		return socialIcons.MainIcon;
	}

	public Sprite GetSocialButtonIcon()
	{
		PlatformType platformType = MainManager.Inst.SocialManager.Network.PlatformType;
		SocialIcons socialIcons = this.m_socialIcons.Find((SocialIcons c) => c.Platform == platformType);
		if (socialIcons == null)
		{
			throw new Exception("Setups sprite for ButtonIcon '" + platformType + "' in 'icons' prefab!");
		}
		return socialIcons.ButtonIcon;
	}

	public Sprite GetSocialSettingsIcon()
	{
		PlatformType platformType = MainManager.Inst.SocialManager.Network.PlatformType;
		SocialIcons socialIcons = this.m_socialIcons.Find((SocialIcons c) => c.Platform == platformType);
		if (socialIcons == null)
		{
			throw new Exception("Setups sprite for SettingsIcon '" + platformType + "' in 'icons' prefab!");
		}
		return socialIcons.SettingsIcon;
	}

	public Color GetSocialOutlineColor()
	{
		PlatformType platformType = MainManager.Inst.SocialManager.Network.PlatformType;
		SocialIcons socialIcons = this.m_socialIcons.Find((SocialIcons c) => c.Platform == platformType);
		if (socialIcons == null)
		{
			throw new Exception("Setups sprite for OutlineColor '" + platformType + "' in 'icons' prefab!");
		}
		return socialIcons.OutlineColor;
	}
}
