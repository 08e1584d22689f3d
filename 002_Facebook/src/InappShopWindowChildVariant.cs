/*
 * Builds the rows of the shop list from the balance settings and the store's product list.
 * DisplayInapps shows the template row, subscribes to wallet changes and copies the configured
 * products. It then loads an icon bundle asynchronously; in the callback it fills pooled rows and
 * shows or hides one special-offer row. Rows are reused between calls, and the pool grows by
 * cloning the template. Hide removes the wallet subscription and stops each row's particle effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;

public class InappShopWindowChildVariant : MonoBehaviour
{
	#region Fields
		
	/// <summary>
	/// Template row that is cloned when the pool runs out.
	/// </summary>
	[SerializeField]
	private InappShopWindowItem m_item;

	/// <summary>
	/// Pool of rows, indexed from 0 on each pass; every entry must carry an InappShopWindowItem,
	/// because Hide and the fill loop both fetch that component.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_items = new List<GameObject>();

	[SerializeField] private Transform m_itemsParent;

	/// <summary>
	/// Created once on first need and also appended to m_items, so Hide reaches it both through the
	/// loop and through this field.
	/// </summary>
	private InappShopWindowItem m_specialItem;
	#endregion

	public void Hide()
	{
		// Pairs with the subscription in DisplayInapps: each display adds one handler and each
		// Hide removes one.
		ProfileWrapper.Inst.Wallet.OnMoneyCountChanged -= OnMoneyCountChanged;

		foreach (var item in m_items)
		{
			item.GetComponent<InappShopWindowItem>().Hide();
		}
		if (m_specialItem != null)
		{
			m_specialItem.Hide();
		}
	}

	#region Overrided methods

	public void DisplayInapps(List<InappProduct> inappsFromServer)
	{
		m_item.gameObject.SetActive(true);

		ProfileWrapper.Inst.Wallet.OnMoneyCountChanged += OnMoneyCountChanged;

		var internetConnection = InternetConnection.IsAvailable;
		// A private copy, so reordering it in the callback leaves the balance settings' own
		// collection untouched.
		var inappsFromBalanse = new List<InappSettings>();
		foreach (var inappSetting in BalanceWrapper.Inst.Settings.General.InappsSettings.Inapps)
		{
			inappsFromBalanse.Add(inappSetting);
		}

		// The list must not be empty. The first configured product's PurchaseGuid names the one
		// bundle whose sprites, keyed by product key, serve every row.
		DataManager.GetBundleByGuidAsync<InappsBundle>(inappsFromBalanse[0].PurchaseGuid, bundle =>
			                                              {
				                                              // Counts rows actually filled; a configured product
				                                              // with no matching store product is skipped without
				                                              // using up a slot.
				                                              var i = 0;

				                                              // While a real-gift package is set and time remains,
				                                              // its product is moved to the front; First throws if
				                                              // no configured key equals that package.
				                                              if (ProfileWrapper.Inst.RealGiftsData.CurrentPurchasePackage != string.Empty && ProfileWrapper.Inst.RealGiftsData.ActionRemainedTime > new TimeSpan())
				                                              {
					                                              var firstPackage = inappsFromBalanse.First(a => a.Key == ProfileWrapper.Inst.RealGiftsData.CurrentPurchasePackage);
					                                              inappsFromBalanse.Remove(firstPackage);
					                                              inappsFromBalanse.Insert(0, firstPackage);
				                                              }

				                                              foreach (var inapp in inappsFromBalanse)
				                                              {
					                                              var inappFromServer = inappsFromServer.FirstOrDefault(a => a.ProductId == inapp.Key);
					                                              if (inappFromServer != null)
					                                              {
						                                              // The pool grows only as far as needed: with 3
						                                              // pooled rows and 5 matched products, 2 clones are
						                                              // made.
						                                              if (i >= m_items.Count)
						                                              {
							                                              // A clone copies the template's active state, which
							                                              // is why each row used is activated explicitly
							                                              // below.
							                                              var inappItemGo = Instantiate(m_item.gameObject);
							                                              inappItemGo.transform.SetParent(m_itemsParent);
							                                              m_items.Add(inappItemGo);
							                                              inappItemGo.transform.localScale = Vector3.one;
						                                              }
						                                              // Rows past the last index filled keep whatever
						                                              // state an earlier pass left them in.
						                                              m_items[i].SetActive(true);
						                                              m_items[i].GetComponent<InappShopWindowItem>().Init(inapp, inappFromServer, bundle[inapp.Key], internetConnection);

						                                              i++;
					                                              }
				                                              }
				                                              // If either special-offer action is available, one
				                                              // extra row is shown; otherwise an existing special
				                                              // row is deactivated.
				                                              if (ProfileWrapper.Inst.PurchasesData.IsActionAvailable(InappActionType.SpecialOffer) ||
				                                              ProfileWrapper.Inst.PurchasesData.IsActionAvailable(InappActionType.SpecialOffer2))
				                                              {
					                                              if (m_specialItem == null)
					                                              {
						                                              var inappItemGo = Instantiate(m_item.gameObject);
						                                              inappItemGo.transform.SetParent(m_itemsParent);
						                                              inappItemGo.transform.localScale = Vector3.one;
						                                              m_items.Add(inappItemGo);
						                                              m_specialItem = inappItemGo.GetComponent<InappShopWindowItem>();
					                                              }


					                                              // Both lookups use First, so the store list and the
					                                              // offer settings must each contain SpecialOfferType.
					                                              var inappFromServer = inappsFromServer.First(a => a.ProductId == ProfileWrapper.Inst.PurchasesData.SpecialOfferType);

					                                              var inapp = BalanceWrapper.Inst.Settings.General.InappsSettings.OfferInapps.First(a => a.Key == ProfileWrapper.Inst.PurchasesData.SpecialOfferType);

					                                              Debug.Log(inapp);
					                                              Debug.Log(inappFromServer);
					                                              m_specialItem.gameObject.SetActive(true);
					                                              // No bundle sprite is passed, and the final true
					                                              // makes the row take its special-offer path.
					                                              m_specialItem.Init(inapp, inappFromServer, null, internetConnection, true);
				                                              }
				                                              else if (m_specialItem != null)
				                                              {
					                                              m_specialItem.gameObject.SetActive(false);
				                                              }
			                                              });
		// Runs right after the bundle request is started, not after its callback.
		m_item.gameObject.SetActive(false);
	}

	private void OnMoneyCountChanged(Currency currency, int count)
	{
		if (currency == Currency.Coins)
		{
		}
	}

	#endregion
}
