/*
 * Turns the game's analytics events into DevToDev SDK calls. Payments, in-game spending, earned
 * currency, social posts and level progress each go to a typed Analytics call and then on to the
 * base class handler. Device, new-player and social-connect events are sent by name through
 * DefaultSendEvent. DefaultSendEventInternal turns a parameter dictionary into DevToDev custom
 * event parameters. The handlers read fixed keys, so a missing key throws KeyNotFoundException,
 * and a value of the wrong type throws InvalidCastException.
 */
using System.Collections.Generic;
using UnityEngine;
using DevToDev;

class DevToDevPlatform : AnalyticsPlatform
{
    private bool m_isLoaded;
	private static Dictionary<string, int> acq;

	public DevToDevPlatform()
	{
	}

	public override void Init()
    {
        Debug.Log("Devtodev.init");
		m_isLoaded = true;
	}

	public override void Stop()
	{
	}

	public override void NewPlayerEvent(Dictionary<string, object> parameters)
	{
        DefaultSendEvent("newPlayer", parameters);
    }

    #region ClientDevice
    public override void ClientDeviceEvent(Dictionary<string, object> parameters)
	{
        // Only the platform and the operating system are sent, and "operatingSystem" goes out
        // under the name "osType"; both keys must be in the incoming parameters.
        DefaultSendEvent("gameStarted", new Dictionary<string, object>(){
            {"platform", parameters["platform"]},

            {"osType", parameters["operatingSystem"]},
        });
    }
    #endregion

	#region SocialConnect

	public override void SocialConnectEvent(Dictionary<string, object> parameters)
	{
		// Gender stays unknown unless the network profile reports exactly "Male" or "Female"; the
		// match is case-sensitive.
		Gender gender = Gender.unknown;

		switch (MainManager.Inst.SocialManager.Network.Me.Gender)
		{
			case "Male": gender = Gender.male; break;
			case "Female": gender = Gender.female; break;
		}

		if (!string.IsNullOrEmpty(MainManager.Inst.SocialManager.Network.Me.Age))
		{
		}

        DefaultSendEvent("socialConnect", new Dictionary<string, object>(){
            {"place", string.Empty},
        });
    }

    #endregion

    #region LevelUp

    public override void LevelCompleteEvent(Dictionary<string, object> parameters)
    {
		// Records the current level index from the profile before the base handler runs.
		Analytics.CurrentLevel(ProfileWrapper.Inst.Levels.CurrentIndex);
        
        base.LevelCompleteEvent(parameters);
    }

    #endregion

    #region iapPurchase

    public override void InappPurchaseEvent(Dictionary<string, object> parameters)
    {
		// Price is turned into a string and then parsed, so it can arrive as a string or as a
		// number; text that is not numeric throws FormatException.
		Analytics.RealPayment(parameters["Order ID"].ToString(),
							  float.Parse(parameters["Price"].ToString()),
							  parameters["Item ID"].ToString(),
							  parameters["Currency"].ToString());
        base.InappPurchaseEvent(parameters);
    }

    #endregion

    #region spendEvent

    public override void InGameSpendingsEvent(Dictionary<string, object> parameters)
    {
		// Direct casts need exact boxed types: both amounts must be boxed int, so a long or float
		// throws InvalidCastException.
		Analytics.InAppPurchase((string)parameters["Item Type"],
                                   (string)parameters["Item ID"],
                                   (int)parameters["Item Amount"],
                                   (int)parameters["Cash Amount"],
                                   (string)parameters["Cash Type"]);

        base.InGameSpendingsEvent(parameters);
    }

    #endregion

    #region social

    public override void ContentSharingEvent(Dictionary<string, object> parameters)
    {
		// Every share is reported as a Facebook post, whatever network it went to.
		Analytics.SocialNetworkPost(DevToDev.SocialNetwork.Facebook, (string)parameters["Content Type"]);

        base.ContentSharingEvent(parameters);
    }

    #endregion

    #region reward gain

    public override void RewardGainEvent(Dictionary<string, object> parameters)
    {
		// Only these four currency IDs count as accrual; any other item goes only to the base
		// handler. For example, Item ID "Coins" with Item Amount 50 gives CurrencyAccrual(50,
		// "Coins", Earned).
		if ((string)parameters["Item ID"] == "Keys"
			|| (string)parameters["Item ID"] == "Medals"
			|| (string)parameters["Item ID"] == "Coins"
			|| (string)parameters["Item ID"] == "Diamonds")
		{
			Analytics.CurrencyAccrual((int)parameters["Item Amount"],
									  (string)parameters["Item ID"],
									  AccrualType.Earned);
		}

        base.RewardGainEvent(parameters);
    }
	#endregion

	protected override void DefaultSendEventInternal(string eventType, Dictionary<string, object> parameters)
	{
        CustomEventParams eventParams = new CustomEventParams();
        // Only string, int, float and double values are copied. Other types, such as bool, long or
        // null, are dropped without an error.
        foreach (KeyValuePair<string, object> temp in parameters)
        {
            if (temp.Value is string)
            {
                eventParams.AddParam(temp.Key, (string)temp.Value);
            }
            else if (temp.Value is int)
            {
                eventParams.AddParam(temp.Key, (int)temp.Value);
            }
            else if (temp.Value is float)
            {
                // The float is unboxed as float first and then widened, because a boxed float
                // cannot be unboxed straight to double.
                eventParams.AddParam(temp.Key, (double)(float)temp.Value);
            }
            else if (temp.Value is double)
            {
                eventParams.AddParam(temp.Key, ((double)temp.Value));
            }
        }

        Analytics.CustomEvent(eventType, eventParams);
	}
}
