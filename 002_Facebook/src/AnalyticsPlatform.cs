using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public abstract class AnalyticsPlatform : MonoBehaviour
{
	public static List<string> DevIds = new List<string>
    {
        "2278da08c4084a210973bc63baf66385",
        "20cc73cc483475bddb2d67f6253849f2",
        "bbe47ffb4be667c3962a19ff8b9c1a45",
        "79d747f4c35ec14a8a39c5241bdb046d",
        "93d5f9bdd16332465d12f4a359fae90b",
        "f7d14a328dbeaea602aee9a7285f9c52",
        "706cf73f80ad871d749eabdf449a6d26",
        "9f68b861975fbbdb7749f7daa4b86a7e",
        "10d675bf0577cc50288f7268fe2bf389",
        "59d1f746c7719506b83723144a3fd4c5"
    };

	public abstract void Init();
	public abstract void Stop();

	public abstract void NewPlayerEvent(Dictionary<string, object> parameters);
	public abstract void ClientDeviceEvent(Dictionary<string, object> parameters);
	public abstract void SocialConnectEvent(Dictionary<string, object> parameters);

	public virtual void LevelStartEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"levelStart",
			new Dictionary<string, object>
		    {
		        {"levelID", parameters["Level ID"]},
		        {"levelType", parameters["Level Type"]},
		        {"lives", parameters["Lives Left"]},
		        {"source", parameters["Start From"]},
		        {"currency", parameters["Currency"]},
                {"helpType", parameters["Help Type"]}
		    });
	}

    public virtual void LevelOpenEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "levelOpen",
            new Dictionary<string, object>
            {
                { "levelID", parameters["Level ID"] },
                { "levelType", parameters["Level Type"] },
                { "lives", parameters["Lives Left"] },
                { "source", parameters["Start From"] },
                { "currency", parameters["Currency"] },
                { "loadTime", parameters["LoadTime"] },
                { "customer", parameters["Customer"] }
            });
    }

    public virtual void LevelCompleteEvent(Dictionary<string, object> parameters)
	{
        if (parameters["Level Type"].ToString() != "VIP")
        {
            DefaultSendEvent(
                "levelWin",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"score", parameters["Score"]},
                    {"bestScore", parameters["New Best Score"]},
                    {"levelStars", parameters["Stars"]},
                    {"movesLeft", parameters["Moves Left"]},
                    {"movesFriend", parameters["Moves Friend"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"lives", parameters["Lives Left"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
        else
        {
            DefaultSendEvent(
                "levelWin",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"score", parameters["Score"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"bestScore", parameters["New Best Score"]},
                    {"levelStars", parameters["Stars"]},
                    {"lives", parameters["Lives Left"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
    }

	public virtual void LevelExitEvent(Dictionary<string, object> parameters)
	{
        if (parameters["Level Type"].ToString() != "VIP")
        {
            DefaultSendEvent(
                "levelExit",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"movesLeft", parameters["Moves Left"]},
                    {"movesFriend", parameters["Moves Friend"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesDone", parameters["Moves Done"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"goalsArray", parameters["Goals Array"]},
                    {"lives", parameters["Lives Left"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
        else
        {
            DefaultSendEvent(
                "levelExit",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"goalsArray", parameters["Goals Array"]},
                    {"lives", parameters["Lives Left"]},
                    {"movesDone", parameters["Moves Done"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
    }

    public virtual void NumberCombinationsEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "number_combinations",
            new Dictionary<string, object>
                {
                    {"user_id", parameters["user_id"]},
                    {"level_unlock", parameters["level_unlock"]},
                    {"level", parameters["level"]},
                    {"level_difficulty", parameters["level_difficulty"]},
                    {"objectives", parameters["objectives"]},
                    {"game_result", parameters["game_result"]},
                    {"combination", parameters["combination"]},
                    {"user_boosters", parameters["user_boosters"]},
                    {"auto_boosters", parameters["auto_boosters"]},
                    {"array_activ_buy", parameters["array_activ_buy"]}
                });
    }

    public virtual void CustomEvent(string name, params string[] list)
    {
        if (list.Length % 2 != 0) {
            Debug.LogError("parametrs count error");
            return;
        }

        var dictionary = new Dictionary<string, object>();
        for (var i = 0; i < list.Length; i += 2) {
            dictionary.Add(list[i], list[i + 1]);
        }

        DefaultSendEvent(name, dictionary);
    }

	public virtual void LevelFailedEvent(Dictionary<string, object> parameters)
	{
        if (parameters["Level Type"].ToString() != "VIP")
        {
            DefaultSendEvent(
                "levelFail",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"failReason", parameters["Fail Reason"]},
                    {"movesLeft", parameters["Moves Left"]},
                    {"movesFriend", parameters["Moves Friend"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"goalsArray", parameters["Goals Array"]},
                    {"lives", parameters["Lives Left"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
        else
        {
            DefaultSendEvent(
                "levelFail",
                new Dictionary<string, object>
                {
                    {"levelID", parameters["Level ID"]},
                    {"levelType", parameters["Level Type"]},
                    {"goalsArray", parameters["Goals Array"]},
                    {"movesBought", parameters["Moves Bought"]},
                    {"movesAds", parameters["Moves Ads"]},
                    {"lives", parameters["Lives Left"]},
                    {"levelTime", parameters["Level Time"]},
                    {"customer", parameters["Customer"]},
                    {"isPlanned", parameters["Is Planned"]},
                    {"balance", parameters["Balance"]}
                });
        }
    }

	public virtual void StoreViewedEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"storeOpen",
			new Dictionary<string, object>
		    {
		        {"itemViewed", parameters["Viewed Product ID"]}
		    });
	}

	public virtual void InappPurchaseEvent(Dictionary<string, object> parameters)
	{
        DefaultSendEvent(
            "purchase",
            new Dictionary<string, object>
                {
                    {"itemType", parameters["Item Type"]},
                    {"itemID", parameters["Item ID"]},
                    {"amount", parameters["Item Amount"]},
                    {"price", parameters["Price"]},
                    {"parrots", parameters["Parrots"]},
                    {"currency", parameters["Currency"]},
                    {"levelID", parameters["Level ID"]},
                    {"orderID", parameters["Order ID"]}
                });
    }

    public virtual void InappPurchaseCheatEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "purchaseCheat",
            new Dictionary<string, object>
                {
                    {"itemType", parameters["Item Type"]},
                    {"itemID", parameters["Item ID"]},
                    {"amount", parameters["Item Amount"]},
                    {"price", parameters["Price"]},
                    {"parrots", parameters["Parrots"]},
                    {"currency", parameters["Currency"]},
                    {"levelID", parameters["Level ID"]},
                    {"orderID", parameters["Order ID"]}
                });
    }

    public virtual void InappPurchaseCancelEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "purchaseCancel",
            new Dictionary<string, object>
                {
                    {"itemType", parameters["Item Type"]},
                    {"itemID", parameters["Item ID"]},
                    {"amount", parameters["Item Amount"]},
                    {"price", parameters["Price"]},
                    {"currency", parameters["Currency"]},
                    {"levelID", parameters["Level ID"]}
                });
    }

    public virtual void InappPurchaseErrorEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "purchaseError",
            parameters);
    }

	public virtual void InGameSpendingsEvent(Dictionary<string, object> parameters)
	{
        if ((string)parameters["Item ID"] == "RandomBoxMove")
        {
            return;
        }

        CustomGamePurchases(parameters);
	}

    public virtual void CustomGamePurchases(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "custom_game_purchases",
            new Dictionary<string, object>
                {
                    {"UserLevel", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()},
                    {"ItemType", parameters["Item Type"]},
                    {"ItemName", parameters["Item ID"]},
                    {"ItemsAmount", parameters["Item Amount"]},
                    {"CurrencyAmount", parameters["Cash Amount"]},
                    {"CurrencyName", parameters["Cash Type"]},
                    {"Source", parameters["Source"]}
                });
    }

	public virtual void InGameItemUsageEvent(Dictionary<string, object> parameters)
	{
        if (parameters.ContainsKey("Moves Left"))
        {
            DefaultSendEvent(
                "itemUse",
                new Dictionary<string, object>
                {
                    {"itemType", parameters["Item Type"]},
                    {"itemID", parameters["Item ID"]},
                    {"levelID", parameters["Level ID"]},
                    {"goalsArray", parameters["Goals Array"]},
                    {"movesLeft", parameters["Moves Left"]}
                });
        }
        else
        {
            DefaultSendEvent(
                "itemUse",
                new Dictionary<string, object>
                {
                    { "itemType", parameters["Item Type"] },
                    { "itemID", parameters["Item ID"] },
                    { "levelID", parameters["Level ID"] },
                    { "goalsArray", parameters["Goals Array"] }
                });
        }
    }
	public virtual void RewardGainEvent(Dictionary<string, object> parameters)
	{
        if ((string) parameters["Reward Reason"] == "Randombox")
        {
            return;
        }

        DefaultSendEvent(
            "rewardGain",
            new Dictionary<string, object>
		    {
		        {"itemType", parameters["Item Type"]},
		        {"itemID", parameters["Item ID"]},
		        {"amount", parameters["Item Amount"]},
		        {"rewardReason", parameters["Reward Reason"]},
		        {"coinsBalance", parameters["Coins Balance"]}
		    });
	}
	public virtual void RecipeViewedEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"recipeCheck",
			new Dictionary<string, object>
		    {
		        {"recipeId", parameters["Recipe ID"]}
		    });
	}

	public virtual void RecipeSharedSavedEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"recipeSave",
			new Dictionary<string, object>
		    {
		        {"recipeId", parameters["Recipe ID"]}
		    });
	}

	public virtual void InviteSentEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"invite",
			new Dictionary<string, object>
		    {
		        {"sendTo", parameters["Send To"]},
                {"place", parameters["Invite from"]}
		    });
	}

	public virtual void RequestSentEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"request",
			new Dictionary<string, object>
		    {
		        {"requestType", parameters["Request ID"]},
		        {"sendTo", parameters["Send To"]}
		    });
	}

	public virtual void ContentSharingEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"share",
			new Dictionary<string, object>
		    {
		        {"shareReason", parameters["Content Type"]}
		    });
	}

	public virtual void GiftSentEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"giftSend",
			new Dictionary<string, object>
		    {
		        {"giftId", parameters["Gift Reason"]},
		        {"sendTo", parameters["Gift Receiver"]}
		    });
	}

	public virtual void GiftReceivedEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"giftReceive",
			new Dictionary<string, object>
		    {
		        {"giftId", parameters["Gift Reason"]},
		        {"sendFrom", parameters["Gift Sender"]}
		    });
	}

	public virtual void CakeBakedEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"cakes",
			new Dictionary<string, object>
		    {
		        {"tableID", parameters["Customer Place ID"]}
		    });
	}

	public virtual void ProductionEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"production",
			new Dictionary<string, object>
		    {
		        {"deviceID", parameters["Device ID"]},
		        {"itemType", parameters["Produced Item Type"]},
		        {"amount", parameters["Produced Item Amount"]}
		    });
	}

	public virtual void DeviceBuyUpgradeEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"deviceUpgrade",
			new Dictionary<string, object>
		    {
		        {"deviceID", parameters["Device ID"]},
		        {"priceMedals", parameters["Medals Required"]},
		        {"totalMedals", parameters["Medals Current"]}
		    });
	}

	public virtual void UIUsageEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"uiUsage",
			new Dictionary<string, object>
		    {
		        {"UIName", parameters["UI ID"]},
		        {"UIAction", parameters["UI Action Type"]},
		        {"UILocation", parameters["UI Location"]}
		    });
	}

	public virtual void LevelRateEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
            "levelRate",
			new Dictionary<string, object>
		    {
		        {"levelID", parameters["Level ID"]},
		        {"levelType", parameters["Level Type"]},
		        {"levelRating", parameters["Rating"]},
		        {"ifSkipped", parameters["Rating Success"]},
		    });
	}

	public virtual void RateUsEvent(Dictionary<string, object> parameters)
	{

		DefaultSendEvent(
			"rateUs",
			new Dictionary<string, object>
		    {
		        {"rating", parameters["Rating"]},
                {"result", parameters["Result"]},
		    });
	}

	public virtual void SurveyEvent(Dictionary<string, object> parameters)
	{

		DefaultSendEvent(
			"survey",
			new Dictionary<string, object>
		    {
		        {"ifSkipped", !(bool)parameters["Result"]},
		    });
	}

	public virtual void OptionsEvent(Dictionary<string, object> parameters)
	{
		
	}

	public virtual void LoginLogoutEvent()
	{
		
	}

	public virtual void PortraitOrientationEvent(Dictionary<string, object> parameters)
	{
        DefaultSendEvent(
        "deviceOrientation",
        new Dictionary<string, object>
        {
            {"source", parameters["Source"]},
        });
	}

	public virtual void TutorialStepEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"tutorial",
			new Dictionary<string, object>
		    {
		        {"tutorialStep", parameters["Tutorial Step ID"]},
		        {"ifSkipped", parameters["Skipped"]}
		    });
	}

	public virtual void LoadingTimeEvent(Dictionary<string, object> parameters)
	{
		DefaultSendEvent(
			"loadingTime",
			new Dictionary<string, object>
		    {
		        {"loadingTime", parameters["Loading Time"]}
		    });
	}

    public virtual void CafeLoadTimeEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "cafeLoadTime",
            new Dictionary<string, object>
            {
                {"loadingTime", parameters["Loading Time"]}
            });
    }

    public virtual void WinTimeEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "winTime",
            new Dictionary<string, object>
            {
                {"winTime", parameters["Win Time"]},
                {"levelID", parameters["Level ID"]},
            });
    }

    public virtual void InappsWindowShowEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "inappsWindowShow",
            parameters);
    }

    public virtual void GameFocusEvent()
	{
		
	}

	public virtual void GameUnfocusEvent(Dictionary<string, object> parameters)
	{
		
	}

    public virtual void AdShowEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "adPresented",
            parameters);
    }

    public virtual void ShowDeepLinkRecipeEvent(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "deepLinkRecipe",
            parameters);
    }

    public virtual void SetUserAddress(string info)
    {
        
    }

    public virtual void ReceiveRealGift(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "receiveRealGift",
            parameters);
    }

    public virtual void BubbleGumResult(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "bubbleGumResult",
            parameters);
    }

    public virtual void RecipeLike(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "recipeLike",
            parameters);
    }

    public virtual void BannerShow(Dictionary<string, object> parameters)
    {
        DefaultSendEvent(
            "bannerShow",
            parameters);
    }

    public virtual void SetAccountId(int accountId)
    {
        
    }

    protected void Log(string eventName, Dictionary<string, object> parameters)
	{
		string paramStr = string.Empty;
		foreach (KeyValuePair<string, object> pair in parameters)
		{
			paramStr += string.Format("\nparam[{0}] = {1}", pair.Key, pair.Value);
		}
		Debug.Log(string.Format("eventName : {0}{1}", eventName, paramStr));
	}

    protected Dictionary<string, object> GetShortParams(string[] shortParamNames, Dictionary<string, object> parameters)
    {
    	Dictionary<string, object> res = new Dictionary<string, object>();
    	foreach (string paramName in shortParamNames)
    	{
    		if (parameters.ContainsKey(paramName))
    		{
    			res.Add(paramName, parameters[paramName]);
    		}
    	}

    	return res;
    }

    protected void DefaultSendEvent(string eventName, Dictionary<string, object> parameters)
    {
        DefaultSendEventInternal(eventName, parameters);
    }

    protected abstract void DefaultSendEventInternal(string eventName, Dictionary<string, object> parameters);
}
