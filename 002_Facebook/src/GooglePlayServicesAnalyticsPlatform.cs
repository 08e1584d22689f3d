/*
 * Sends coin and medal amounts to Google Play Games event counters. RewardGainEvent reads the
 * earned amount from "Item Amount", and InGameSpendingsEvent reads the spent amount from "Cash
 * Amount". Each picks an event ID by currency and hands it to SendEvent, which increments that
 * event. SendEvent does nothing on devices listed in DevIds or while the player is not signed in
 * to Play Games. Other currencies and all other event types are ignored, and neither override
 * calls the base handler.
 */
using System.Collections.Generic;
using UnityEngine;

using GooglePlayGames;

public class GooglePlayServicesAnalyticsPlatform : AnalyticsPlatform 
{
	public GooglePlayServicesAnalyticsPlatform()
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
	
	public override void ClientDeviceEvent(Dictionary<string, object> parameters)
	{
	}

	public override void SocialConnectEvent(Dictionary<string, object> parameters)
	{
	}

	protected override void DefaultSendEventInternal(string eventName, Dictionary<string, object> parameters)
	{
	}

	public override void RewardGainEvent(Dictionary<string, object> parameters)
	{
		// A non-string Item ID becomes null through "as", so it matches neither branch and nothing
		// is sent.
		if ((parameters["Item ID"] as string)=="Coins")
		{
			int amount=(int)parameters["Item Amount"];
			
			string ent="YOUR_COINS_EARNED_EVENT_ID";
			
			
			SendEvent(ent, amount);
		}
		else if ((parameters["Item ID"] as string)=="Medals")
		{
			
			int amount=(int)parameters["Item Amount"];
			
			string ent="YOUR_MEDALS_EARNED_EVENT_ID";
			
			
			
			SendEvent(ent, amount);
		}
	}

	public override void InGameSpendingsEvent(Dictionary<string, object> parameters)
	{
		// Only coins and medals are tracked; spending in any other currency is ignored.
		if ((parameters["Cash Type"] as string)=="Coins")
		{
			int amount=(int)parameters["Cash Amount"];

			string ent="YOUR_COINS_SPENT_EVENT_ID";
			
			
			SendEvent(ent, amount);
		}
		else if ((parameters["Cash Type"] as string)=="Medals")
		{
			
			int amount=(int)parameters["Cash Amount"];
			
			string ent="YOUR_MEDALS_SPENT_EVENT_ID";
			
			
			
			SendEvent(ent, amount);
		}
	}

	void SendEvent(string eventName, int value)
	{
		// Increments happen only for a signed-in player on a device not listed in DevIds;
		// otherwise the amount is discarded.
		if (!DevIds.Contains(SystemInfo.deviceUniqueIdentifier) && PlayGamesPlatform.Instance.IsAuthenticated())
		{
			// The int amount is cast to uint because IncrementEvent takes an unsigned step count.
			uint uvalue = (uint)value;
			
			
			PlayGamesPlatform.Instance.Events.IncrementEvent(eventName, uvalue);
		}
	}
}
