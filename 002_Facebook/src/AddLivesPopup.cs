/*
 * Shows the lives popup: the current life count, a countdown to the next life or to the end of
 * invulnerability, and three ways to get lives. The three ways are buying a full refill with
 * coins, asking social friends, or watching a video ad. Show reads the price and fills the view,
 * then Update calls SetTimer every frame and hides the buy and video buttons once any life is
 * present. Buying without enough coins opens the game shop, and the popup reopens when the shop
 * starts hiding if the coins now cover the price. While the popup is shown, the camera's
 * DragTarget is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using UserData;
using UserData.Progress;
using UserData.Settings;
using GameData;

public class AddLivesPopup : Popup
{
	[SerializeField]
	private Text
		m_liveText;

	[SerializeField]
	private GameObject
		m_liveTimer;

	[SerializeField]
	private GameObject
		m_livesFull;

	[SerializeField]
	private GameObject
		m_lifeEndless;

	[SerializeField]
	private GameObject
		m_endlessBlock;

	[SerializeField]
	private Text[]
		m_endlessLiveTimersCounter;

	[SerializeField]
	private Text[]
		m_liveTimersCounter;

	[SerializeField]
	private Button
		m_addLive;

	[SerializeField]
	private Button
		m_askLive;

	[SerializeField]
	private Text
		m_moneyCount;

	[SerializeField]
	private GameObject
		m_noNet;

	[SerializeField]
	private GameObject
		m_videoButton;

	/// <summary>
	/// Price of a refill, rebuilt from settings on each Show; HideOk and the shop handler both
	/// check the wallet against it.
	/// </summary>
	private Money m_liveCost;
	/// <summary>
	/// Last life count written to m_liveText, so Update rewrites the text only when the profile's
	/// count changes.
	/// </summary>
	private int m_currentLives;

	protected override void Awake()
	{
		base.Awake();

		// SetTimer writes indices 0 to 3 of this array; a wrong length is only logged and does not
		// stop the popup.
		if (m_liveTimersCounter.Length != 4)
		{
			Debug.LogError("LiveTimersCounter must have 4 texts");
		}
	}

	protected void Start()
	{
		// These handlers turn the camera's drag input off while the popup is visible and back on
		// after it hides.
		OnShowFinish += ShowFinishedHandler;
		OnHideFinish += HadeFinishedHandler;
	}

	public override void Show()
	{
		base.Show();

		m_liveCost = new Money(Currency.Coins);
		m_liveCost.Count = (BalanceWrapper.Inst.Settings.General.LiveCoust);
		m_moneyCount.text = BalanceWrapper.Inst.Settings.General.LiveCoust.ToString();

		m_liveText.text = ProfileWrapper.Inst.Lives.CurrectNumber.ToString();
		m_currentLives = ProfileWrapper.Inst.Lives.CurrectNumber;

		m_addLive.interactable = true;
		m_askLive.interactable = true;
		// The video offer appears only at zero lives, with a video available and fewer views today
		// than the daily limit; VideoButtonClick repeats this check before playing.
		if (ProfileWrapper.Inst.Lives.CurrectNumber == 0 
			&& AdWrapper.HasVideo() 
			&& ProfileWrapper.Inst.AdViewsData.ViewsToday() < BalanceWrapper.Inst.Settings.General.VideoAdsPerDay)
		{	
			m_videoButton.SetActive(true);
		}
		else
		{
			m_videoButton.SetActive(false);
		}

		SetTimer();
	}

	private void Update()
	{
		SetTimer();
		// Runs after SetTimer, so it overrides the buy button that SetTimer shows below the
		// maximum: with one or more lives the button ends each frame hidden.
		if (ProfileWrapper.Inst.Lives.CurrectNumber > 0)
		{
			m_addLive.gameObject.SetActive(false);
			m_videoButton.SetActive(false);
		}
		if (m_currentLives != ProfileWrapper.Inst.Lives.CurrectNumber)
		{
			m_liveText.text = ProfileWrapper.Inst.Lives.CurrectNumber.ToString();
			m_currentLives = ProfileWrapper.Inst.Lives.CurrectNumber;
		}
	}

	private void SetTimer()
	{
		if (ProfileWrapper.Inst.Lives.IsInvulnerabilityMode)
		{
			m_lifeEndless.SetActive(true);
			m_endlessBlock.SetActive(true);

			m_liveText.gameObject.SetActive(false);
			m_livesFull.SetActive(false);
			m_liveTimer.SetActive(false);
			
			// Copies characters 0, 1, 3, 4, 6 and 7 of the timer string into the six digit texts,
			// skipping positions 2 and 5; each text is assigned only when it differs, so unchanged
			// digits are not rewritten every frame.
			if(m_endlessLiveTimersCounter[0].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[0].ToString())
			{
				m_endlessLiveTimersCounter[0].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[0].ToString();
			}
			
			if(m_endlessLiveTimersCounter[1].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[1].ToString())
			{
				m_endlessLiveTimersCounter[1].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[1].ToString();
			}
			
			if(m_endlessLiveTimersCounter[2].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[3].ToString())
			{
				m_endlessLiveTimersCounter[2].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[3].ToString();
			}

			if(m_endlessLiveTimersCounter[3].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[4].ToString())
			{
				m_endlessLiveTimersCounter[3].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[4].ToString();
			}
			
			if(m_endlessLiveTimersCounter[4].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[6].ToString())
			{
				m_endlessLiveTimersCounter[4].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[6].ToString();
			}

			if(m_endlessLiveTimersCounter[5].text != ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[7].ToString())
			{
				m_endlessLiveTimersCounter[5].text = ProfileWrapper.Inst.Lives.InvulnerabilityTimerString[7].ToString();
			}
		}
		else
		{
			m_liveText.gameObject.SetActive(true);
			
			m_lifeEndless.SetActive(false);
			m_endlessBlock.SetActive(false);
			
			if (ProfileWrapper.Inst.Lives.CurrectNumber < BalanceWrapper.Inst.Settings.General.LivesMax)
			{
				m_liveTimer.SetActive(true);
				m_livesFull.SetActive(false);
				m_addLive.gameObject.SetActive(true);
				
				Duration timer = ProfileWrapper.Inst.Lives.TimeToNextLive;
				// Splits minutes and seconds into tens and units: 7 min 42 s shows 0, 7, 4, 2.
				// TimeSpan.Minutes excludes whole hours, so any hours are not shown.
				if (m_liveTimersCounter[0].text != (timer.Span.Minutes / 10).ToString())
				{
					m_liveTimersCounter[0].text = (timer.Span.Minutes / 10).ToString();
				}
				
				if (m_liveTimersCounter[1].text != (timer.Span.Minutes % 10).ToString())
				{
					m_liveTimersCounter[1].text = (timer.Span.Minutes % 10).ToString();
				}
				
				if (m_liveTimersCounter[2].text != (timer.Span.Seconds / 10).ToString())
				{
					m_liveTimersCounter[2].text = (timer.Span.Seconds / 10).ToString();
				}
				
				if (m_liveTimersCounter[3].text != (timer.Span.Seconds % 10).ToString())
				{
					m_liveTimersCounter[3].text = (timer.Span.Seconds % 10).ToString();
				}
			}
			else
			{
				// At or above the maximum, the full label replaces the countdown and buying is
				// hidden.
				m_liveTimer.SetActive(false);
				m_livesFull.SetActive(true);
				m_addLive.gameObject.SetActive(false);
			}
		}
	}

	public override void HideOk()
	{
		// A successful purchase grants LivesMax lives of type Bought, reports the spend to
		// analytics and closes through the OK path.
		if (ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_liveCost)) 
		{
			ProfileWrapper.Inst.Wallet.RemoveMoney(m_liveCost);
			ProfileWrapper.Inst.Lives.AddLives(LiveType.Bought, BalanceWrapper.Inst.Settings.General.LivesMax);
			
			PuzzleAnalyticsManager.Inst.InGameSpendings("Lives", "Lives", BalanceWrapper.Inst.Settings.General.LivesMax, Currency.Coins, m_liveCost.Count);

			base.HideOk();
		}
		else
		{
			// Not enough coins: the shop opens, this popup listens for it hiding, and the popup
			// closes as cancelled; OnInappHideFinishHandler may reopen it.
			Interface.Inst.GameShop.Show();
			
			Interface.Inst.GameShop.OnHideStart += OnInappHideFinishHandler;
			
			base.HideCancel();
		}
	}

	private void OnInappHideFinishHandler()
	{
		// Reopens the popup only if the shop visit left enough coins, and unsubscribes in either
		// case, so each shop opening triggers at most one check.
		if (ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_liveCost)) 
		{
			Show();
		}

		Interface.Inst.GameShop.OnHideStart -= OnInappHideFinishHandler;
	}

	private void HadeFinishedHandler()
	{
		// Takes the first Camera found in the scene and re-enables its DragTarget, which
		// ShowFinishedHandler disabled.
		DragTarget dragTarget = UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>();

		dragTarget.enabled = true;
	}

	private void ShowFinishedHandler()
	{
		DragTarget dragTarget = UnityEngine.Object.FindObjectOfType<Camera>().GetComponent<DragTarget>();

		dragTarget.enabled = false;
	}

	public override void HideCancel()
	{
		base.HideCancel();
	}

	public override void HideNone()
	{
		// A close with no choice goes through the same base cancel path as HideCancel.
		base.HideCancel();
	}

	public void AskFriends()
	{
		// Without a connection, the no-internet popup replaces the request flow.
		if (!InternetConnection.IsAvailable)
		{
			PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.NoInternetPopup);
			return;
		}

		InternetConnection.CheckAndDo(() =>
		{
			MainManager.Inst.SocialManager.Login(false, (res) =>
            {
                // Only a successful social login opens the invite window, set up for life
                // requests.
                if (res == SocialLoginResult.Success)
                {
                    Interface.Inst.InviteWindow.Show();
                    Interface.Inst.InviteWindow.Init(SocialItemType.LifeRequest, false, false, false);
                }
            });
		});
	}

	public void VideoButtonClick()
	{
		Interface.Inst.GenerateActionEvent("Video", "Click", "Button", "AddLivesPopup");
		// The click is logged even when no video can be shown; the availability and daily limit
		// are checked again at click time.
		if (AdWrapper.HasVideo() && ProfileWrapper.Inst.AdViewsData.ViewsToday() < BalanceWrapper.Inst.Settings.General.VideoAdsPerDay)
		{
			AdWrapper.ShowVideo("AddLivesPopup", res => 
			{
				// A completed view adds one life of type Video and hides the button; a failed view
				// leaves the button available.
				if (res)
				{
					ProfileWrapper.Inst.Lives.AddLives(LiveType.Video, 1);
					m_videoButton.SetActive(false);
				}
			});
		}
	}
}
