/*
 * Sends game events to Facebook App Events. Device and social-connect events go by name through
 * DefaultSendEvent, and purchases also go through FB.LogPurchase before the base handler runs. The
 * other lifecycle hooks do nothing. DefaultSendEventInternal logs an event only if the Facebook
 * SDK is initialized and the device is not listed in DevIds.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FBPlatform : AnalyticsPlatform 
{
	public FBPlatform()
	{
	}
	public override void Init()
	{
	}
	
	public override void Stop()
	{
	}
	
	public override void NewPlayerEvent(Dictionary<string, object> parameters)
	{
	}
	#region ClientDevice
	public override void ClientDeviceEvent(Dictionary<string, object> parameters)
	{
		// Of the device parameters, only the platform is passed on.
		DefaultSendEvent("gameStarted", new Dictionary<string, object>(){
			{"platform", parameters["platform"]},
		});
   	}
	#endregion

	#region SocialConnect

	public override void SocialConnectEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent("socialConnect", new Dictionary<string, object>(){
			{"socialPlatform", "Facebook"},
			{"place", string.Empty},
		});
	}
	
	#endregion

	#region iapPurchase

	public override void InappPurchaseEvent(Dictionary<string, object> parameters)
	{
		// PriceFloat must be a boxed float and Currency a string, or the cast throws.
		FB.LogPurchase((float)parameters["PriceFloat"],
			(string)parameters["Currency"]);

		base.InappPurchaseEvent(parameters);
	}

	#endregion

	protected override void DefaultSendEventInternal(string eventName, Dictionary<string, object> parameters)
	{
		// Events are dropped silently on devices listed in DevIds and before Facebook has
		// initialized.
		if (!DevIds.Contains(SystemInfo.deviceUniqueIdentifier) && FB.IsInitialized)
		{
			FB.LogAppEvent(eventName, null, parameters);
		}
	}
}
