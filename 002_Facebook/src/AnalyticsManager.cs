/*
 * Fans every analytics call out to a fixed set of platform components. Init starts the Mixpanel
 * and AppsFlyer wrappers, adds six AnalyticsPlatform components to this GameObject, initializes
 * each one in list order and then spawns a separate prefab. Each public event method walks the
 * same list and passes its arguments unchanged to the matching method on every platform, and
 * OnDestroy calls Stop on each. Init must run before any other member, because the list exists
 * only after it and any earlier call throws a NullReferenceException. The same dictionary or array
 * instance reaches every platform, so a change one platform makes is seen by the platforms after
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour 
{
	/// <summary>
	/// Filled in Init in the order AppsFlyer, FB, MixPanel, CB, Google Play Services, DevToDev,
	/// which is the order in which every event reaches the platforms. An exception thrown by one
	/// platform ends the loop, so the platforms after it miss that event.
	/// </summary>
	private List<AnalyticsPlatform> m_platforms;

	/// <summary>
	/// Set in the Inspector and read only by Init, which instantiates it once without keeping a
	/// reference, so OnDestroy never stops it.
	/// </summary>
	[SerializeField]
	private GameObject m_googleAnaliticsPrefab;

	public void Init()
	{
		// If Init runs again, this replaces the list, but the components added by earlier calls
		// stay on the GameObject, because AddComponent attaches a new instance each time.
		m_platforms = new List<AnalyticsPlatform>();

		// Both wrappers are started ahead of the platform loop, so their Init has already run by
		// the time any platform is initialized.
		MixpanelWrapper.Init( string.Empty );
		AppsFlyerWrapper.Instance.Init();

		// Each AddComponent attaches a new component to this same GameObject, so the platforms are
		// destroyed along with it.
		m_platforms.Add( gameObject.AddComponent<AppsFlyerPlatform>() );
		m_platforms.Add( gameObject.AddComponent<FBPlatform>() );
		m_platforms.Add( gameObject.AddComponent<MixPanelPlatform>() );		
		m_platforms.Add( gameObject.AddComponent<CBPlatform>() );
		m_platforms.Add( gameObject.AddComponent<GooglePlayServicesAnalyticsPlatform>() );
		m_platforms.Add( gameObject.AddComponent<DevToDevPlatform>() );

        // Init on each platform runs only after all six components are in the list, so no platform
        // is initialized before the others exist.
        foreach( var platform in m_platforms )
		{
			platform.Init();
		}

		// Runs after every platform is initialized; the clone is neither parented nor stored here.
		GameObject.Instantiate( m_googleAnaliticsPrefab );
	}

	#region Public Methods - Additional Events

	/// <summary>
	/// Every event method below has this shape: no filtering and no copying, just one call per
	/// platform in list order with the caller's dictionary.
	/// </summary>
	public void NewPlayerEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.NewPlayerEvent( parameters );
		}
	}

	public void ClientDeviceEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.ClientDeviceEvent( parameters );
		}
	}

	public void SocialConnectEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.SocialConnectEvent( parameters );
		}
	}

	#endregion

	#region Public Methods - Major Project Milestones

	public void LevelStartEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelStartEvent( parameters );
		}
	}

	public void LevelOpenEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelOpenEvent( parameters );
		}
	}

	public void LevelCompleteEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelCompleteEvent( parameters );
		}
	}
	
	public void LevelExitEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelExitEvent( parameters );
		}
	}

	public void NumberCombinationsEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.NumberCombinationsEvent( parameters );
		}
	}

	/// <summary>
	/// The caller builds the params array once, and that same array goes to every platform; callers
	/// such as Daily.ChooseReward fill it with alternating key and value strings.
	/// </summary>
	public void CustomEvent( string name, params string [] list )
	{
		foreach(var platform in m_platforms)
		{
			platform.CustomEvent( name, list );
		}
	}

	#endregion

	#region Public Methods - Monetisastion

	/// <summary>
	/// This method sits in the monetisation region but forwards like every other event; region
	/// names have no effect on routing.
	/// </summary>
	public void LevelFailedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelFailedEvent( parameters );
		}
	}

	public void StoreViewedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.StoreViewedEvent( parameters );
		}
	}

	public void InappPurchaseEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InappPurchaseEvent( parameters );
		}
	}

	public void InappPurchaseCheatEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InappPurchaseCheatEvent( parameters );
		}
	}

	public void InappPurchaseCancelEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InappPurchaseCancelEvent( parameters );
		}
	}

	public void InappPurchaseErrorEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InappPurchaseErrorEvent( parameters );
		}
	}

	public void InGameSpendingsEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InGameSpendingsEvent( parameters ); 
		}
	}
	
	/// <summary>
	/// It lacks the Event suffix but is forwarded the same way as the others.
	/// </summary>
	public void CustomGamePurchases( Dictionary<string, object> parameters ) 
	{
		foreach(var platform in m_platforms) 
		{
			platform.CustomGamePurchases( parameters ); 
		}
	}
	public void InGameItemUsageEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InGameItemUsageEvent( parameters );
		}
	}

	public void RewardGainEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RewardGainEvent( parameters );
		}
	}

	#endregion

	#region Public Methods - Sharing And Virality

	public void RecipeViewedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RecipeViewedEvent( parameters );
		}
	}

	public void RecipeSharedSavedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RecipeSharedSavedEvent( parameters );
		}
	}

	public void InviteSentEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InviteSentEvent( parameters );
		}
	}

	public void RequestSentEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RequestSentEvent( parameters );
		}
	}

	public void GiftSentEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.GiftSentEvent( parameters );
		}
	}

	public void GiftReceivedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.GiftReceivedEvent( parameters );
		}
	}

	public void ContentSharingEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.ContentSharingEvent( parameters );
		}
	}

	#endregion

	#region Public Methods - Cafe

	public void CakeBakedEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.CakeBakedEvent( parameters );
		}
	}

	public void ProductionEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.ProductionEvent( parameters );
		}
	}

	public void DeviceBuyUpgradeEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.DeviceBuyUpgradeEvent( parameters );
		}
	}

	public void UIUsageEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.UIUsageEvent( parameters );
		}
	}

	#endregion

	#region Public Methods - Ratings

	public void LevelRateEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LevelRateEvent( parameters );
		}
	}

	public void RateUsEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RateUsEvent( parameters );
		}
	}

	public void SurveyEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.SurveyEvent( parameters );
		}
	}

	#endregion

	#region Public Methods - General

	public void OptionsEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.OptionsEvent( parameters );
		}
	}

	/// <summary>
	/// This is one of only two forwarders with no payload; GameFocusEvent is the other.
	/// </summary>
	public void LoginLogoutEvent()
	{
		foreach(var platform in m_platforms)
		{
			platform.LoginLogoutEvent();
		} 
	}

	public void PortraitOrientationEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.PortraitOrientationEvent( parameters );
		}
	}

	public void TutorialStepEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.TutorialStepEvent( parameters );
		}
	}

	public void LoadingTimeEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.LoadingTimeEvent( parameters );
		}
	}

	public void CafeLoadTimeEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.CafeLoadTimeEvent( parameters );
		}
	}

	public void WinTimeEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.WinTimeEvent( parameters );
		}
	}

	public void InappsWindowShowEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.InappsWindowShowEvent( parameters );
		}
	}

	public void GameFocusEvent()
	{
		foreach(var platform in m_platforms)
		{
			platform.GameFocusEvent();
		}
	}

	/// <summary>
	/// Unlike GameFocusEvent, the unfocus event carries a parameter dictionary.
	/// </summary>
	public void GameUnfocusEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.GameUnfocusEvent( parameters );
		}
	}

	public void AdShowEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.AdShowEvent( parameters );
		}
	}

	public void ShowDeepLinkRecipeEvent( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.ShowDeepLinkRecipeEvent( parameters );
		}
	}

	public void SetUserAddress( string info )
	{
		foreach(var platform in m_platforms)
		{
			platform.SetUserAddress( info );
		}
	}

	public void ReceiveRealGift( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.ReceiveRealGift( parameters );
		}
	}

	public void BubbleGumResult( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.BubbleGumResult( parameters );
		}
	}

	public void RecipeLike( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.RecipeLike( parameters );
		}
	}

	public void BannerShow( Dictionary<string, object> parameters )
	{
		foreach(var platform in m_platforms)
		{
			platform.BannerShow( parameters );
		}
	}

	/// <summary>
	/// The int id is handed to each platform as it is; any conversion happens inside the platform.
	/// </summary>
	public void SetAccountId( int accountId )
	{
		foreach( var platform in m_platforms )
		{
			platform.SetAccountId( accountId );
		}
	}

	#endregion

	/// <summary>
	/// Unity calls this when the component or its GameObject is destroyed, and each platform gets
	/// Stop in list order. If Init never ran, m_platforms is still null and this loop throws.
	/// </summary>
	private void OnDestroy()
	{
		foreach( var platform in m_platforms )
		{
			platform.Stop();
		}
	}
}
