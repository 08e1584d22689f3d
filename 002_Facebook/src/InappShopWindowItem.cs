/*
 * Drives one shop row and its purchase. Init stores the configured product, the store product, the
 * icon and whether buying is enabled, then calls Reinit. Reinit picks which variant child is
 * visible and fills it: the special-offer branch, the real-gift branch while a gift is active for
 * this key, and otherwise the simple variant. OnClick blocks UI input, starts a store purchase
 * and, in the callback, re-enables input. On success it calls BuyItem, which credits the player,
 * records and saves the purchase and reports it. On cancellation it reports the cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

public class InappShopWindowItem : MonoBehaviour
{
	#region SerializeFields

	[SerializeField]
	private InappShopWindowItemVariant m_simpleVariant;

	[SerializeField]
	private InappShopWindowItemVariant m_bonusVariant;

	[SerializeField]
	private InappShopWindowItemVariant m_realGiftVariant;

	[SerializeField] private InappShopWindowItemVariant m_beginnerVariant;

	[SerializeField]
	private GameObject m_mostPopular;

	[SerializeField]
	private GameObject m_invulnBonusObject;

	[SerializeField]
	private Text m_invulnBonusText;

	#endregion

	#region Fields

	private InappShopWindowItemVariant m_currentVariant;
	private InappSettings m_inapp;
	private InappProduct m_inappFromServer;
	private Sprite m_sprite;

	/// <summary>
	/// Passed on to the variant as the buy button's interactable state.
	/// </summary>
	private bool m_buttonEnabled;
	private bool m_isRealGiftItem;

	/// <summary>
	/// Scales credited coins and reported amounts; the final steps of the non-special Reinit path
	/// set it to 1, and the special path leaves it unchanged.
	/// </summary>
	private float m_bonusMultiplier = 1f;
	private bool m_isSpecialOffer;

	#endregion

	public void Init(InappSettings inapp, InappProduct inappFromServer, Sprite sprite, bool buttonEnabled, bool isSpecialOffer=false)
	{
		// After these two lines the bonus and beginner references point at the simple variant.
		// Every later branch that activates, deactivates or fills either of them therefore acts on
		// that one object, including Hide's particle call.
		m_bonusVariant = m_simpleVariant;
		m_beginnerVariant = m_simpleVariant;

		m_inappFromServer = inappFromServer;
		m_inapp = inapp;
		m_sprite = sprite;
		m_buttonEnabled = buttonEnabled;
		// True when this row's key is the player's current real-gift package.
		m_isRealGiftItem = ProfileWrapper.Inst.RealGiftsData.CurrentPurchasePackage == inapp.Key;
		m_isSpecialOffer = isSpecialOffer;

		Reinit();
	}

	public void Hide()
	{
		m_bonusVariant.HideParticle();
	}

	private IEnumerator InitCoroutine()
	{
		yield return null;
		Reinit();
	}

	private void Reinit()
	{
		if (m_isSpecialOffer)
		{
			m_realGiftVariant.gameObject.SetActive(false);
			m_simpleVariant.gameObject.SetActive(false);
			m_bonusVariant.gameObject.SetActive(false);
			if (ProfileWrapper.Inst.PurchasesData.IsActionAvailable(InappActionType.SpecialOffer) ||
			ProfileWrapper.Inst.PurchasesData.IsActionAvailable(InappActionType.SpecialOffer2))
			{
				m_beginnerVariant.gameObject.SetActive(true);
				m_currentVariant = m_beginnerVariant;
				// The cast requires m_inapp to be an OfferInappSettings, as it is when it comes
				// from the offer settings list; the multiplier is fixed at 1.
				m_currentVariant.InitSpecialOffer((OfferInappSettings)m_inapp, m_inappFromServer, 1, m_buttonEnabled);
			}
			else
			{
				// The offer has lapsed: the badge and the remaining variant are hidden, and the
				// other variants were already hidden above.
				m_mostPopular.SetActive(false);
				m_beginnerVariant.gameObject.SetActive(false);
			}
		}
		else
		{
			m_beginnerVariant.gameObject.SetActive(false);
			// Needs an assigned real-gift variant, remaining gift time above zero and this row
			// being the gift package.
			if (m_realGiftVariant != null && ProfileWrapper.Inst.RealGiftsData.ActionRemainedTime > new TimeSpan() && m_isRealGiftItem)
			{
				m_currentVariant = m_realGiftVariant;

				m_realGiftVariant.gameObject.SetActive(true);
				m_simpleVariant.gameObject.SetActive(false);
				m_bonusVariant.gameObject.SetActive(false);
				m_currentVariant.InitRealGiftItem(m_inapp, m_inappFromServer, 1, m_buttonEnabled);
			}
			else
			{
				if (m_realGiftVariant != null)
				{
					m_realGiftVariant.gameObject.SetActive(false);
				}
				if (m_simpleVariant != null && m_bonusVariant != null)
				{
					// The bonus variant applies only while this key's current action is the
					// one-time bonus. The multiplier then comes from the tweak, defaulting to 2.
					var bonusEnabled = ProfileWrapper.GetCurrentPurchaseAction(m_inapp.Key) == InappActionType.OneTimeEveryInappBonus;
					if (bonusEnabled)
					{
						m_currentVariant = m_bonusVariant;

						m_currentVariant.gameObject.SetActive(true);
						m_simpleVariant.gameObject.SetActive(false);

						m_bonusMultiplier = MixpanelWrapper.GetTweak("EveryTypePurchaseBonusCoef", 2f);
					}
					else
					{
						m_currentVariant = m_simpleVariant;

						m_currentVariant.gameObject.SetActive(true);
						m_bonusVariant.gameObject.SetActive(false);
						m_bonusMultiplier = 1f;
					}
				}
				else
				{
					// Reached only when simple or bonus is unassigned; after Init they are the
					// same object, so both are either assigned or unassigned.
					m_currentVariant = m_bonusVariant;
					if (ProfileWrapper.Inst.PurchasesData.Count == 0)
					{
						m_bonusMultiplier = BalanceWrapper.Inst.Settings.General.InappsSettings.Actions[InappActionType.FirstPurchase].MoneyMultiplyer;
					}
				}

				// Whatever was chosen above, this path ends on the simple variant with a
				// multiplier of 1. A tweak value of 2 is therefore reset, and the badge below
				// depends only on the MostPopular flag.
				m_currentVariant = m_simpleVariant;
				m_currentVariant.gameObject.SetActive(true);
				m_bonusMultiplier = 1f;

				m_mostPopular.SetActive(m_inapp.MostPopular && !(m_bonusMultiplier > 1f));

				// The badge shows only for a positive duration, but the label text is written
				// either way.
				m_invulnBonusObject.SetActive(m_inapp.InvulnerabilityDuration.Total > 0);
				m_invulnBonusText.text = m_inapp.InvulnerabilityDuration.Span.Hours + LocalizationManager.Instance.GetString("hour") + ".";

				m_currentVariant.Reinit(m_inapp, m_inappFromServer, m_bonusMultiplier, m_sprite, m_buttonEnabled);
			}
		}
	}

	public void OnRealGiftClick()
	{
		Interface.Inst.GenerateActionEvent("Buy", "RealGiftClick", "Button", "InappShopWindow");

		// Hides the game shop before opening the special offer window.
		Interface.Inst.GameShop.Hide();
		Interface.Inst.SpecialOfferWindow.Show();
	}

	public void OnClick()
	{
		// Input stays blocked until the purchase callback runs; the callback re-enables it first,
		// whatever the result.
		MainManager.Inst.DisabeleEventSystem();
		Interface.Inst.GenerateActionEvent("Buy", "Click", "Button", "InappShopWindow");

		IapWrapper.Instance.PurchaseConsumableProduct(m_inapp.Key, (res, cancelled, orderId) =>
			                                              {
				                                              MainManager.Inst.EnableEventSystem();

				                                              // Read before BuyItem records the purchase, so the
				                                              // cancel report gets the action that was current
				                                              // when the purchase started.
				                                              var action = ProfileWrapper.Inst.PurchasesData.GetCurrentAction(m_inapp.Key);
				                                              if (res)
				                                              {
					                                              BuyItem(orderId);

					                                              // The row is rebuilt only when the purchase count
					                                              // after this purchase is not 1.
					                                              if (ProfileWrapper.Inst.PurchasesData.Count == 1)
					                                              {
					                                              }
					                                              else
					                                              {
						                                              Reinit();
					                                              }

					                                              // The price is added to puzzle analytics only while
					                                              // the game state is Chuzzles.
					                                              if (SingleBehaviour<GameManager>.Inst.State==GameState.Chuzzles)
					                                              {
					                                              PuzzleAnalyticsManager.Inst.AddInapp(m_inapp.Key, m_inappFromServer.FloatPrice);	
					                                              }
				                                              }
				                                              else if (cancelled)
				                                              {
					                                              PuzzleAnalyticsManager.Inst.InappPurchaseCancel(m_inapp, m_inappFromServer, m_bonusMultiplier, action);
				                                              }
			                                              });
	}

	private void BuyItem(string orderId)
	{
		if (m_isSpecialOffer)
		{
				// Looks up the offer setting again by SpecialOfferType. Invulnerability and
				// bonuses come from that setting, while coins come from m_inapp without the
				// multiplier.
				var inapp = BalanceWrapper.Inst.Settings.General.InappsSettings.OfferInapps.First(a => a.Key == ProfileWrapper.Inst.PurchasesData.SpecialOfferType);
			ProfileWrapper.Inst.Wallet[Currency.Coins] += m_inapp.PurchaseAmount;
			ProfileWrapper.Inst.Lives.AddInvulnerability(inapp.InvulnerabilityDuration.Span.Hours);

			// Only bonuses with a positive count are granted.
			foreach (var pair in inapp.Bonuses.Where(pair => pair.Value > 0))
			{
				ProfileWrapper.Inst.Bonuses.AddBonus(pair.Key, pair.Value);
			}

			if (SingleBehaviour<GameManager>.Inst.State == GameState.Chuzzles)
			{
				// Critic levels use the VIP HUD, so the bonus display on that HUD is refreshed
				// instead of the normal one.
				if (SingleBehaviour<GameManager>.Inst.Board.Data.Level.Config.IsCritic)
				{
					Interface.Inst.VipGameHud.UpdateBonuses();
				}
				else
				{
					Interface.Inst.GameHud.UpdateBonuses();
				}
			}

			// The purchase is recorded under the action current for "offer_package", that action
			// is then finished, and the profile is saved afterwards.
			ProfileWrapper.Inst.PurchasesData.NewPurchase(m_inapp.Key, m_inapp.Parrots, m_inappFromServer.FloatPrice, m_inappFromServer.CurrencyCode, ProfileWrapper.GetCurrentPurchaseAction("offer_package"));
			ProfileWrapper.Inst.PurchasesData.FinishAction(ProfileWrapper.GetCurrentPurchaseAction("offer_package"));
			ProfileWrapper.Save();

			var action = ProfileWrapper.GetCurrentPurchaseAction(m_inapp.Key);
			PuzzleAnalyticsManager.Inst.InappPurchase(m_inapp, m_inappFromServer, orderId, m_bonusMultiplier, action, false);
			
			// Sent after the coins are credited, so coinsBalance here already includes this
			// purchase; level_unlock is -1 when no level is available.
			PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("reception_coins", "itemType", "Currency", "itemID", "Coins", "amount",(m_inapp.PurchaseAmount * m_bonusMultiplier).ToString(), "rewardReason", "inapp",
	"coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Coins].ToString(), "level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString());
			MainManager.Inst.SocialManager.Network.InappPurchase(m_inappFromServer, orderId);
		}
		else
		{
var action = ProfileWrapper.GetCurrentPurchaseAction(m_inapp.Key);

	// Sent before the credit below, so coinsBalance is the balance from before the purchase.
	PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent("reception_coins", "itemType", "Currency", "itemID", "Coins", "amount",(m_inapp.PurchaseAmount * m_bonusMultiplier).ToString(), "rewardReason", "inapp",
	"coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Coins].ToString(), "level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString());
  // The cast truncates: 99 coins at a multiplier of 1.5 gives 148.5, so 148 are added.
  ProfileWrapper.Inst.Wallet[Currency.Coins] += (int)(m_inapp.PurchaseAmount * m_bonusMultiplier);
  ProfileWrapper.Inst.Lives.AddInvulnerability(m_inapp.InvulnerabilityDuration.Span.Hours);

  ProfileWrapper.Inst.PurchasesData.NewPurchase(m_inapp.Key, m_inapp.Parrots, m_inappFromServer.FloatPrice, m_inappFromServer.CurrencyCode, action);
  ProfileWrapper.Save();

  PuzzleAnalyticsManager.Inst.InappPurchase(m_inapp, m_inappFromServer, orderId, m_bonusMultiplier, action, false);
  MainManager.Inst.SocialManager.Network.InappPurchase(m_inappFromServer, orderId);

  // The result popup reuses this row's icon and localized name and shows the multiplier.
  var popup = PopupManager.Inst.ShowPopup<PurchaseResultPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.PurchaseResultPopup, null);
  popup.Init(m_sprite,
		           LocalizationManager.Instance.GetString(m_inapp.Name), m_bonusMultiplier);
		}
	}
}
