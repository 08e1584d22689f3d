/*
 * Lists purchasable products in a shop window. Show enables the camera's DragTarget, shows the
 * base part, then calls Reinit, which activates the child variant and asks IapWrapper for product
 * info. The callback reports the list to analytics and starts a coroutine that waits one frame
 * before passing the list to the variant. Hide logs a close event, hides the variant, then the
 * base part. InappProduct carries one product's store data, with its price text turned into a
 * float on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;

public class InappShopWindow : Interface.Part
{
	#region SerializeFields

	/// <summary>
	/// The only variant Reinit ever selects.
	/// </summary>
	[SerializeField] private InappShopWindowChildVariant m_simpleVariant;

	#endregion

	#region Fields

	/// <summary>
	/// Set only by Reinit, so Show must run before Hide or the display coroutine touch it.
	/// </summary>
	private InappShopWindowChildVariant m_currentVariant;

	#endregion

	#region Overrided methods

	public override void Show()
	{
		// Uses the first Camera found, which must carry a DragTarget component or this line
		// throws.
		var dragTarget = FindObjectOfType<Camera>().GetComponent<DragTarget>();
		dragTarget.enabled = true;

		base.Show();

		Reinit();

		Interface.Inst.GenerateShowEvent(GetType().Name, null);
	}

	private void Update()
	{
		// Components are looked up every frame; the collider follows the canvas, so it is enabled
		// exactly while the canvas is.
		var canvas = transform.GetComponent<Canvas>();
		var collider = transform.GetComponent<BoxCollider2D>();

		if (canvas.enabled)
		{
			collider.enabled = true;
		}
		else
		{
			collider.enabled = false;
		}
	}

	protected void Start()
	{
		// Handlers are subscribed once, in Start: the drag target is switched off after the hide
		// finishes and back on after the show finishes.
		OnHideFinish += HadeFinishedHandler;
		OnShowFinish += ShowStartHandler;
	}

	private void HadeFinishedHandler()
	{
		var dragTarget = FindObjectOfType<Camera>().GetComponent<DragTarget>();
		dragTarget.enabled = false;
	}

	private void ShowStartHandler()
	{
		var dragTarget = FindObjectOfType<Camera>().GetComponent<DragTarget>();
		dragTarget.enabled = true;
	}

	public void Reinit()
	{
		m_currentVariant = m_simpleVariant;

		m_currentVariant.gameObject.SetActive(true);

		DisplayInapps();
	}

	private void DisplayInapps()
	{
		IapWrapper.Instance.GetProductsInfo(inappsFromServer =>
			                                   {
				                                   PuzzleAnalyticsManager.Inst.InappsWindowShow(inappsFromServer);
				                                   StartCoroutine(DisplayInappsCoroutine(inappsFromServer));
			                                   });
	}

	private IEnumerator DisplayInappsCoroutine(List<InappProduct> inappsFromServer)
	{
		// Defers filling the list to the next frame after the product callback.
		yield return null;

		m_currentVariant.DisplayInapps(inappsFromServer);
	}

	public override void Hide()
	{
		Interface.Inst.GenerateActionEvent("Close", "Click", "Button", "InappShopWindow");

		m_currentVariant.Hide();

		base.Hide();
	}

	#endregion
}

public class InappProduct
{
	#region Constructor

	public InappProduct()
	{
	}

	public InappProduct(string productId, string title, string price, string description, string currencyCode = "")
	{
		ProductId = productId;
		Title = title;
		Price = price;
		// Commas become dots, so "1,99" is stored as "1.99".
		Price = Price.Replace(",", ".");
		Description = description;
		CurrencyCode = currencyCode;
	}

	#endregion

	#region Properties

	public string ProductId { get; set; }

	public string Title { get; set; }

	public string Price { get; set; }

	public string Description { get; set; }

	public string CurrencyCode { get; set; }

	public float FloatPrice
	{
		get
		{
			float price = 0;
			// If parsing fails, TryParse leaves price at 0, which is what is returned.
			float.TryParse(Price.Replace(",","."), out price);
			return price;
		}
	}

	#endregion

	#region Overrided methods

	public override string ToString()
	{
		return string.Format("[InappProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, currencyCode: {4}]", ProductId, Title, Price, Description, CurrencyCode);
	}

	#endregion
}
