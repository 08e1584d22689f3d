/*
 * Fills the widgets of one product card in three ways. Reinit handles a regular product with a
 * bonus multiplier and icon, InitSpecialOffer handles an offer pack, and InitRealGiftItem handles
 * a real-gift package. Each writes the price as the store currency code followed by the store
 * price text, sets a localized title and sets whether the buy button can be pressed. HideParticle
 * undoes the particle activation that Reinit performs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

public class InappShopWindowItemVariant : MonoBehaviour
{
	#region Variables

	[SerializeField]
	private Text m_amount;

	[SerializeField]
	private Text m_invurabilityTime;

	[SerializeField]
	private Text m_amountBonuses;

	[SerializeField]
	private Text m_cost;

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private Text m_title;

	[SerializeField]
	private Text m_description;

	[SerializeField]
	private Image m_icon;

	[SerializeField]
	private Text m_bonusAmount;

	[SerializeField]
	private ParticleSystem m_bonusParticle;

	[SerializeField]
	private Text m_profitText;

	/// <summary>
	/// Icon slots for offer bonuses, filled in order.
	/// </summary>
	[SerializeField]
	private List<Image> m_specialBonusImage;

	#endregion

	public void Reinit(InappSettings inapp, InappProduct inappFromServer, float bonusMultiplier, Sprite sprite, bool buttonEnabled)
	{
		// Only the bonus amount and the particle are checked for null; the other text, image and
		// button fields must be assigned for this method to run.
		if (m_bonusAmount != null)
		{
			// For example, 100 coins at a multiplier of 2 shows "200".
			m_bonusAmount.text = (inapp.PurchaseAmount * bonusMultiplier).ToString();
		}

		if (m_bonusParticle != null)
		{
			m_bonusParticle.gameObject.SetActive(true);
			m_bonusParticle.transform.localScale = Vector3.one;
		}

		
		m_amount.text = inapp.PurchaseAmount.ToString() + " " + LocalizationManager.Instance.GetString("coins");
		m_description.text = LocalizationManager.Instance.GetString(inapp.Description);
		m_cost.text = inappFromServer.CurrencyCode + " " + inappFromServer.Price;
		m_title.text = LocalizationManager.Instance.GetString(inapp.Name);

		// A configured PercentProfit takes precedence; otherwise a multiplier of 1.5 shows "+50%".
		// When neither applies, the profit text keeps whatever it already held.
		if (inapp.PercentProfit > 0 || bonusMultiplier > 1)
		{
			var text = inapp.PercentProfit > 0 ? inapp.PercentProfit : (bonusMultiplier - 1) * 100;
			m_profitText.text = "+" + text + "%";
		}

		m_icon.sprite = sprite;

		m_button.interactable = buttonEnabled;
	}

	public void HideParticle()
	{
		if (m_bonusParticle != null)
		{
			m_bonusParticle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The special offer pack: coins, hours of endless lives and one icon per bonus it carries (the
	/// bonus count beside them); icon slots beyond its bonuses are hidden.
	/// </summary>
	public void InitSpecialOffer(OfferInappSettings inapp, InappProduct inappFromServer, int bonusMultiplier, bool buttonEnabled)
	{
		var bonuses = inapp.Bonuses.Where(pair => pair.Value > 0).ToList();
		m_amount.text = (inapp.PurchaseAmount * bonusMultiplier).ToString();
		m_invurabilityTime.text = inapp.InvulnerabilityDuration.Span.Hours + LocalizationManager.Instance.GetString("hour");
		// Shows the total of positive bonus counts, so bonuses of 2 and 3 display "5".
		m_amountBonuses.text = bonuses.Sum(pair => pair.Value).ToString();
		// Bonuses beyond the number of slots get no icon, although they are still counted in the
		// total above.
		for (int i = 0; i < m_specialBonusImage.Count; i++)
		{
			m_specialBonusImage[i].gameObject.SetActive(i < bonuses.Count);
			if (i < bonuses.Count)
			{
				m_specialBonusImage[i].sprite = SingleBehaviour<Interface>.Inst.Icons.GetSprite(bonuses[i].Key);
			}
		}
		m_cost.text = inappFromServer.CurrencyCode + " " + inappFromServer.Price;
		m_title.text = LocalizationManager.Instance.GetString(inapp.Name);

		m_button.interactable = buttonEnabled;
	}

	public void InitRealGiftItem(InappSettings inapp, InappProduct inappFromServer, int bonusMultiplier, bool buttonEnabled)
	{
		// Adds the current real-gift bonus money to the base amount; the gift's icon list must
		// have at least one entry.
		m_amount.text = (inapp.PurchaseAmount + ProfileWrapper.Inst.RealGiftsData.CurrentRealGiftBonusMoney).ToString();
		m_cost.text = inappFromServer.CurrencyCode + " " + inappFromServer.Price;
		m_title.text = LocalizationManager.Instance.GetString(inapp.Name);
		m_icon.sprite = DataManager.GetRealGiftSprite(ProfileWrapper.Inst.RealGiftsData.CurrentRealGiftIcons[0]);

		m_button.interactable = buttonEnabled;
	}
}
