/*
 * Forwards the game's analytics calls to Mixpanel through MixpanelWrapper. Each override updates
 * Mixpanel super properties (attached to every later event) and/or people properties (stored on
 * the user profile), then mostly defers to the AnalyticsPlatform base handler. Init has to run
 * first so the wrapper has a token and a user identity before events are sent. The private helpers
 * near the end are thin pass-throughs to MixpanelWrapper. The DefaultSendEventInternal override
 * routes events sent through DefaultSendEvent to MixpanelWrapper.SendEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class MixPanelPlatform : AnalyticsPlatform
{
    public MixPanelPlatform()
        : base()
    {
    }

    public override void Init()
    {
        // Devices whose unique identifier is listed in DevIds get the development token, so their
        // events stay apart from production data.
        if (DevIds.Contains(SystemInfo.deviceUniqueIdentifier))
            MixpanelWrapper.Init("YOUR_MIXPANEL_DEV_TOKEN");
        else
            MixpanelWrapper.Init("YOUR_MIXPANEL_TOKEN");

        // Identifying with the profile's UniqueUserId ties the people-property updates made by the
        // other handlers to this user.
        MixpanelWrapper.Identify(ProfileWrapper.Inst.UniqueUserId);
    }

    public override void Stop()
    {
        MixpanelWrapper.Stop();
    }

    public override void NewPlayerEvent(Dictionary<string, object> parameters)
    {
        // When AppsFlyer attribution data exists, every key/value pair in it becomes both a super
        // property and a people property, together with the registration date.
        if (AppsFlyerWrapper.Instance.CallbackData != null)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> kvp in AppsFlyerWrapper.Instance.CallbackData)
            {
                properties.Add(kvp.Key, kvp.Value);
            }
            // Dictionary.Add throws ArgumentException if the attribution data already contains a
            // "Reg Date" key.
            properties.Add("Reg Date", System.DateTime.Now);
            AddSuperPropertiesMap(properties);
            SetPeoplePropertiesMap(properties);
        }
        else
        {
            AddSuperPropertyOnce("Reg Date", DateTime.Now);
            SetPeopleProperty("Reg Date", DateTime.Now);
        }

        var eventName = "register";

        // The register event is sent with no parameters; any attribution data reaches it only
        // through the super properties set above.
        DefaultSendEvent(eventName, null);
    }

    public override void ClientDeviceEvent(Dictionary<string, object> parameters)
    {
        // Identifies again before touching the profile, so "Last Login" lands on the current
        // UniqueUserId.
        MixpanelWrapper.Identify(ProfileWrapper.Inst.UniqueUserId);
        SetPeopleProperty("Last Login", System.DateTime.Now);

        // SessionId is also incremented in GameFocusEvent, so it counts game starts plus focus
        // gains.
        IncrementPeopleProperty("SessionId");

        // parameters must contain "platform"; otherwise the indexer throws KeyNotFoundException.
        DefaultSendEvent("gameStarted", new Dictionary<string, object>() { { "platform", parameters["platform"] } });
    }

    public override void SocialConnectEvent(Dictionary<string, object> parameters)
    {
        AddSuperPropertiesMap(new Dictionary<string, object>()
        {
            { "Facebook Id", MainManager.Inst.SocialManager.Network.Me.Id},
            { "Gender", MainManager.Inst.SocialManager.Network.Me.Gender},
            { "Age", MainManager.Inst.SocialManager.Network.Me.Age  }
        });
        // "$name" and "$email" are Mixpanel's reserved profile fields. The name is first and last
        // name joined by a single space.
        SetPeoplePropertiesMap(new Dictionary<string, object>()
        {
            { "$name", MainManager.Inst.SocialManager.Network.Me.FirstName + " " + MainManager.Inst.SocialManager.Network.Me.LastName},
            { "Facebook Id", MainManager.Inst.SocialManager.Network.Me.Id},
            { "$email", MainManager.Inst.SocialManager.Network.Me.Email},
            { "Gender", MainManager.Inst.SocialManager.Network.Me.Gender},
            { "Age", MainManager.Inst.SocialManager.Network.Me.Age  }
        });
        var eventName = "socialConnect";
        DefaultSendEvent(eventName, new Dictionary<string, object>() { { "socialPlatform", "Facebook" }, { "place", String.Empty } });
    }

    public override void LevelCompleteEvent(Dictionary<string, object> parameters)
    {
        // The current level index is stored both as a super property, so later events carry it,
        // and as a profile value, before the base handler runs.
        AddSuperPropertiesMap(new Dictionary<string, object>()
        {
            { "User Level", ProfileWrapper.Inst.Levels.CurrentIndex}
        });
        SetPeoplePropertiesMap(new Dictionary<string, object>()
        {
            { "User Level", ProfileWrapper.Inst.Levels.CurrentIndex}
        });

        base.LevelCompleteEvent(parameters);
    }

    public override void LevelFailedEvent(Dictionary<string, object> parameters)
    {
        base.LevelFailedEvent(parameters);
    }

    public override void StoreViewedEvent(Dictionary<string, object> parameters)
    {
        base.StoreViewedEvent(parameters);
    }

    public override void InappPurchaseEvent(Dictionary<string, object> parameters)
    {
        // The unboxing cast needs "PriceFloat" to hold a boxed float exactly; a boxed double or
        // int throws InvalidCastException.
        MixpanelWrapper.TrackCharge((float)parameters["PriceFloat"]);

        IncrementPeopleProperty("Purchase count");
        SetPeopleProperty("Last Purchase Date", DateTime.Now);

        // The super-property count is read back from the wrapper and increased locally. For
        // example, a stored value of 3 becomes 4. The profile count is incremented on Mixpanel's
        // side separately.
        AddSuperPropertiesMap(new Dictionary<string, object>()
        {
            { "Purchase count", GetIncrementedSuperProperty("Purchase count",1)  },
            { "Last Purchase Date", DateTime.Now }
        });

        base.InappPurchaseEvent(parameters);
    }

    public override void InGameSpendingsEvent(Dictionary<string, object> parameters)
    {
        // Only "Coins" and "Medals" update the profile. Any other cash type skips to the base
        // handler.
        switch ((string)parameters["Cash Type"])
        {
            case "Coins":
                {
                    // "Cash Amount" must be a boxed int for this cast. The int widens to the
                    // double delta.
                    IncrementPeopleProperty("Total Gold Spent", (int)parameters["Cash Amount"]);
                    SetPeopleProperty("Coins Balance", parameters["Cash Balance"]);
                    break;
                }
            case "Medals":
                {
                    IncrementPeopleProperty("Total Medal Spent", (int)parameters["Cash Amount"]);
                    break;
                }
        }

        base.InGameSpendingsEvent(parameters);
    }

    public override void RecipeViewedEvent(Dictionary<string, object> parameters)
    {
        SetPeoplePropertiesMap(new Dictionary<string, object>()
        {
            { "Last Recipe Viewed", parameters["Recipe ID"]},
            { "Last Recipe Date", DateTime.Now}
        });

        base.RecipeViewedEvent(parameters);
    }

    public override void RecipeSharedSavedEvent(Dictionary<string, object> parameters)
    {
        IncrementPeopleProperty("Recipes Saved Count");
        base.RecipeSharedSavedEvent(parameters);
    }

    public override void InviteSentEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Last Invite Date", DateTime.Now);
        IncrementPeopleProperty("Invites Count");
        base.InviteSentEvent(parameters);
    }

    public override void RequestSentEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Last Request Date", DateTime.Now);
        IncrementPeopleProperty("Requests Count");
        base.RequestSentEvent(parameters);
    }

    public override void ContentSharingEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Last Share Date", DateTime.Now);
        IncrementPeopleProperty("Share Count");
        base.ContentSharingEvent(parameters);
    }

    public override void GiftSentEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Last Gift Send Date", DateTime.Now);
        IncrementPeopleProperty("Gifts Send Count");
        base.GiftSentEvent(parameters);
    }

    public override void GiftReceivedEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Last Gift Receive Date", DateTime.Now);
        IncrementPeopleProperty("Gifts Receive Count");
        base.GiftReceivedEvent(parameters);
    }

    public override void RewardGainEvent(Dictionary<string, object> parameters)
    {
        // Both checks cast "Item ID" to string. If it is "Coins", the "Coins Balance" entry must
        // be a boxed int.
        if ((string)parameters["Item ID"] == "Medals" )
            IncrementPeopleProperty("TotalMedals", (int)parameters["Item Amount"]);

        if ((string)parameters["Item ID"] == "Coins")
            SetPeopleProperty("Coins Balance", (int)parameters["Coins Balance"]);

        base.RewardGainEvent(parameters);
    }

    public override void OptionsEvent(Dictionary<string, object> parameters)
    {
        // The super-property key is built from the option name. For example, option "Sound" with
        // action "ON" stores "Sound ON/OFF" = "ON".
        AddSuperProperty(parameters["option"] + " ON/OFF", parameters["action"]);

        base.OptionsEvent(parameters);
    }


    public override void LoginLogoutEvent()
    {
        // Records the login state at the time of the call as "ON" or "OFF".
        AddSuperProperty("FB ON/OFF", MainManager.Inst.SocialManager.Network.IsLoggedIn ? "ON" : "OFF");
        base.LoginLogoutEvent();
    }

    public override void TutorialStepEvent(Dictionary<string, object> parameters)
    {
        SetPeopleProperty("Tutorial Step ID", parameters["Tutorial Step ID"]);
        base.TutorialStepEvent(parameters);
    }

    public override void GameFocusEvent()
    {
        IncrementPeopleProperty("SessionId");

        base.GameFocusEvent();
    }

    public override void GameUnfocusEvent(Dictionary<string, object> parameters)
    {
        // The flush runs after the base handler, so any event it sends through
        // DefaultSendEventInternal is already queued when the wrapper flushes on losing focus.
        base.GameUnfocusEvent(parameters);
        MixpanelWrapper.Flush();
    }

    public override void ShowDeepLinkRecipeEvent(Dictionary<string, object> parameters)
    {
        // Calls the wrapper directly, which has the same effect as the SetPeopleProperty helper.
        MixpanelWrapper.SetPeopleProperty("Deep Link Recipe", parameters["recipe"]);
        base.ShowDeepLinkRecipeEvent(parameters);
    }

    public override void SetUserAddress(string info)
    {
        SetPeopleProperty("FullAddress", info);
        base.SetUserAddress(info);
    }

    public override void SetAccountId(int accountId)
    {
        SetPeopleProperty("AccountId", accountId);
        base.SetAccountId(accountId);
    }

    public override void BubbleGumResult(Dictionary<string, object> parameters)
    {
        base.BubbleGumResult(parameters);
    }

    #region Helpers

    /// <summary>
    /// Every event sent through DefaultSendEvent ends here and is passed to
    /// MixpanelWrapper.SendEvent unchanged; a null parameter map is passed as null.
    /// </summary>
    protected override void DefaultSendEventInternal(string eventName, Dictionary<string, object> parameters)
    {
        MixpanelWrapper.SendEvent(eventName, parameters);
    }

    /// <summary>
    /// Returns the stored integer super property plus delta without writing it back. The caller
    /// must store the result.
    /// </summary>
    int GetIncrementedSuperProperty(string key, int delta)
    {
        var current = MixpanelWrapper.GetIntSuperProperty(key);
        return current + delta;
    }

    void AddSuperProperty(string key, object value)
    {
        MixpanelWrapper.AddSuperProperty(key, value);
    }

    void AddSuperPropertyOnce(string key, object value)
    {
        MixpanelWrapper.AddSuperProperty(key, value);
    }

    void AddSuperPropertiesMap(Dictionary<string, object> map)
    {
        MixpanelWrapper.AddSuperPropertiesMap(map);
    }

    void SetPeopleProperty(string key, object value)
    {
        MixpanelWrapper.SetPeopleProperty(key, value);
    }

    void SetPeoplePropertiesMap(Dictionary<string, object> map)
    {
        MixpanelWrapper.SetPeoplePropertiesMap(map);
    }

    /// <summary>
    /// delta defaults to 1, so a call without a delta counts a single occurrence.
    /// </summary>
    void IncrementPeopleProperty(string key, double delta = 1)
    {
        MixpanelWrapper.IncrementPeopleProperty(key, delta);
    }

    #endregion

    static Dictionary<string, int> acr;
}
