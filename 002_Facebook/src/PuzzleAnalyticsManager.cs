/*
 * Turns game happenings into analytics events: most reporting methods pack their values into a
 * dictionary keyed by the names the platforms expect and pass it to the AnalyticsManager on the
 * same object, which Init must fetch before any of them run. The per-level tallies in the fields
 * are cleared by ResetMovesData, filled during play by AddAvgMoves, CheckConditions, AddBonus and
 * AddInapp, and read by BonusUsage and LogNumberCombinations. Bubble gum attempts pile up per
 * attempt type until TrackBubbleGumResult sends and clears them. InitEvents subscribes to
 * Interface, ClientManager and the SocialManager component, so those events are reported without
 * further calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameData.Progress;
using Puzzle.Steps;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// The game's analytics: each call builds the event's parameters under the keys the analytics
/// platforms read and hands them to AnalyticsManager. It also tallies the current level (moves
/// available per turn, boosters used, purchases, goal progress) for the level's result event.
/// </summary>
[RequireComponent(typeof(AnalyticsManager))]
public class PuzzleAnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Init; every method that reports through it throws a NullReferenceException
	/// if called before Init.
	/// </summary>
	private AnalyticsManager m_analyticsManager;

	/// <summary>
	/// One entry per turn before the win conversion; LogNumberCombinations sends their mean, so
	/// turns offering 4, 6 and 5 moves report 5.
	/// </summary>
	private readonly List<int> m_availableMoves = new List<int>();
	/// <summary>
	/// Bonus names in the order they were used, sent joined by commas.
	/// </summary>
	private readonly List<string> m_bonuses = new List<string>();
	/// <summary>
	/// Entries of the form "productId:price", sent joined by commas.
	/// </summary>
	private readonly List<string> m_inapps = new List<string>();
	private int m_autoBoosters;
	private bool m_winConverts;
	/// <summary>
	/// Goal progress in percent from the last CheckConditions, rounded; a WinProgress of 0.456
	/// becomes 46.
	/// </summary>
	private int m_objectives;

	/// <summary>
	/// Attempt counts per attempt type since the last TrackBubbleGumResult.
	/// </summary>
	private readonly Dictionary<string, int> m_bubbleGumAttempts = new Dictionary<string, int>();

	/// <summary>
	/// Set by Init, so it stays null while the game runs offline.
	/// </summary>
	public static PuzzleAnalyticsManager Inst { get; private set; }

	public AnalyticsManager AnalyticsManager
	{
		get { return m_analyticsManager; }
	}

	public void Init()
	{
		// RequireComponent guarantees the component exists; it is initialised before Inst is
		// published, so callers reaching this class through Inst find it ready.
		m_analyticsManager = GetComponent<AnalyticsManager>();
		m_analyticsManager.Init();
		Inst = this;
	}

	/// <summary>
	/// Reports the device the session runs on and listens to the UI, the sent items and the social
	/// login.
	/// </summary>
	public void InitEvents()
	{
		// Every call sends this again and adds another set of handlers, so repeated calls report
		// each later event more than once.
		m_analyticsManager.ClientDeviceEvent(new Dictionary<string, object>
		{
			{ "platform", Application.platform.ToString() },
			{ "operatingSystem", SystemInfo.operatingSystem }
		});

		Interface.Inst.OnWindowShow += (type, par) => m_analyticsManager.StoreViewedEvent(new Dictionary<string, object> { { "Viewed Product ID", type } });
		Interface.Inst.OnAction += (uiName, uiAction, uiType, uiLocation) => m_analyticsManager.UIUsageEvent(new Dictionary<string, object>
		{
			{ "UI ID", uiName },
			{ "UI Action Type", uiAction },
			{ "UI Location", uiLocation }
		});
		ClientManager.Inst.OnItemSent += ItemSentHandler;

		// SocialManager is not covered by RequireComponent; without one on this object the
		// subscription below throws.
		SocialManager socialManager = GetComponent<SocialManager>();
		// A login sends two events, the social connect and the login/logout event; a logout sends
		// only the latter.
		socialManager.OnLogin += () =>
		{
			m_analyticsManager.SocialConnectEvent(new Dictionary<string, object>());
			m_analyticsManager.LoginLogoutEvent();
		};
		socialManager.OnLogout += m_analyticsManager.LoginLogoutEvent;
	}

	public void SetAccountId(int accountId)
	{
		m_analyticsManager.SetAccountId(accountId);
	}

	public void GameFocusEvent()
	{
		m_analyticsManager.GameFocusEvent();
	}

	public void GameUnfocusEvent()
	{
		m_analyticsManager.GameUnfocusEvent(new Dictionary<string, object>
		{
			{ "Session Time", (int)(DateTime.Now - MainManager.Inst.StartTime).TotalSeconds }
		});
	}

	public void RewardGain(string itemId, string itemType, int amount, string reason)
	{
		m_analyticsManager.RewardGainEvent(new Dictionary<string, object>
		{
			{ "Item ID", itemId },
			{ "Item Type", itemType },
			{ "Item Amount", amount },
			{ "Reward Reason", reason },
			{ "Coins Balance", ProfileWrapper.Inst.Wallet[Currency.Coins] }
		});
	}

	/// <summary>
	/// n numbers the purchase when the caller counts them; -1 when it does not.
	/// </summary>
	public void InGameSpendings(string itemId, string itemType, int amount, Currency currency, int cost, int n = -1)
	{
		// Cash Balance is read when this runs, and Source is the name of the current game state.
		m_analyticsManager.InGameSpendingsEvent(new Dictionary<string, object>
		{
			{ "Item ID", itemId },
			{ "Item Type", itemType },
			{ "Item Amount", amount },
			{ "Cash Amount", cost },
			{ "Cash Type", currency.ToString() },
			{ "Cash Balance", ProfileWrapper.Inst.Wallet[currency] },
			{ "Source", GameManager.Inst.State.ToString() },
			{ "Purchase Number", n }
		});
	}

	public void AdShowEvent(string type, string from, string platform)
	{
		m_analyticsManager.AdShowEvent(new Dictionary<string, object>
		{
			{ "adType", type },
			{ "source", from },
			{ "platform", platform }
		});
	}

	#region Level tallies

	public void ResetMovesData()
	{
		// Called at the start of a level; without it the previous level's tallies mix into the
		// next result event.
		m_availableMoves.Clear();
		m_bonuses.Clear();
		m_inapps.Clear();
		m_autoBoosters = 0;
		m_winConverts = false;
		m_objectives = 0;
	}

	/// <summary>
	/// Counts the moves the board offers after a turn. Once the win conversion has begun, each call
	/// is a move turned into a booster instead.
	/// </summary>
	public void AddAvgMoves(int movesCount)
	{
		// The flag set by StartWinConverts stays set until ResetMovesData, so every later call
		// counts as an auto booster.
		if (m_winConverts)
		{
			m_autoBoosters++;
		}
		else
		{
			m_availableMoves.Add(movesCount);
		}
	}

	/// <summary>
	/// Keeps the level's goal progress, in percent, as of the last turn.
	/// </summary>
	public void CheckConditions()
	{
		m_objectives = Mathf.RoundToInt(GameManager.Inst.Board.Game.WinProgress * 100);
	}

	public void StartWinConverts()
	{
		m_winConverts = true;
	}

	public void AddBonus(string bonus)
	{
		m_bonuses.Add(bonus);
	}

	public void AddInapp(string productId, float price)
	{
		m_inapps.Add(productId + ":" + price);
	}

	public void BonusUsage(BonusType bonusType)
	{
		Level level = GameManager.Inst.Board.Data.Level;
		m_analyticsManager.InGameItemUsageEvent(new Dictionary<string, object>
		{
			{ "Item Type", "Bonus" },
			{ "Item ID", bonusType.ToString() },
			{ "Level ID", level.Config.Number },
			{ "Goals Array", m_objectives },
			{ "Moves Left", GameManager.Inst.Board.Data.TurnBalance }
		});
	}

	public void LogNumberCombinations(GameResult result)
	{
		Level level = GameManager.Inst.Board.Data.Level;
		m_analyticsManager.NumberCombinationsEvent(new Dictionary<string, object>
		{
			{ "user_id", ProfileWrapper.Inst.Id },
			{ "level_unlock", UnlockedLevel() },
			{ "level", level.Config.Number },
			{ "level_difficulty", level.MasterLevel },
			{ "objectives", m_objectives },
			{ "game_result", result.ToString() },
			{ "combination", m_availableMoves.Count > 0 ? (float)m_availableMoves.Average() : 0f },
			{ "user_boosters", string.Join(",", m_bonuses.ToArray()) },
			{ "auto_boosters", m_autoBoosters },
			{ "array_activ_buy", string.Join(",", m_inapps.ToArray()) }
		});
	}

	#endregion

	#region Store

	public void InappsWindowShow(List<InappProduct> products)
	{
		m_analyticsManager.InappsWindowShowEvent(new Dictionary<string, object>
		{
			{ "products", string.Join(",", products.Select(c => c.ProductId).ToArray()) },
			{ "level_unlock", UnlockedLevel() }
		});
	}

	/// <summary>
	/// With cheat set, the purchase is reported as a cheat rather than a real one.
	/// </summary>
	public void InappPurchase(InappSettings inapp, InappProduct product, string orderId, float multiplier, InappActionType action, bool cheat)
	{
		// The shared purchase parameters come first, and a purchase adds price, parrots and order
		// id to them, which a cancel does not.
		Dictionary<string, object> parameters = InappParameters(inapp, product, multiplier, action);
		parameters.Add("PriceFloat", product.FloatPrice);
		parameters.Add("Parrots", inapp.Parrots);
		parameters.Add("Order ID", orderId);
		if (cheat)
		{
			m_analyticsManager.InappPurchaseCheatEvent(parameters);
		}
		else
		{
			m_analyticsManager.InappPurchaseEvent(parameters);
		}
	}

	public void InappPurchaseCancel(InappSettings inapp, InappProduct product, float multiplier, InappActionType action)
	{
		m_analyticsManager.InappPurchaseCancelEvent(InappParameters(inapp, product, multiplier, action));
	}

	public void ReceiveRealGift(RealGiftData gift)
	{
		m_analyticsManager.ReceiveRealGift(new Dictionary<string, object>
		{
			{ "giftName", gift.GiftName },
			{ "action", gift.Action },
			{ "purchaseId", gift.PurchaseId }
		});
	}

	public void SetUserAddress(string info)
	{
		m_analyticsManager.SetUserAddress(info);
	}

	#endregion

	#region Bubble gum

	public void BubbleGumResult(string attemptType, string contentType, int contentCount, BubbleGumChanceCoefType chanceType)
	{
		int attempts;
		// TryGetValue leaves attempts at 0 for an unseen type, so the first attempt stores 1.
		m_bubbleGumAttempts.TryGetValue(attemptType, out attempts);
		m_bubbleGumAttempts[attemptType] = attempts + 1;

		m_analyticsManager.BubbleGumResult(new Dictionary<string, object>
		{
			{ "attemptType", attemptType },
			{ "contentType", contentType },
			{ "contentCount", contentCount },
			{ "chanceType", chanceType.ToString() }
		});
	}

	/// <summary>
	/// Sends the attempts per attempt type since the last report, when there were any.
	/// </summary>
	public void TrackBubbleGumResult()
	{
		if (m_bubbleGumAttempts.Count == 0)
		{
			return;
		}

		// Pairs are flattened into alternating name and count, e.g. free 2 and paid 1 become
		// "free", "2", "paid", "1", in the dictionary's enumeration order.
		m_analyticsManager.CustomEvent("bubbleGumAttempts", m_bubbleGumAttempts.SelectMany(c => new[] { c.Key, c.Value.ToString() }).ToArray());
		// Cleared so the next report counts only new attempts.
		m_bubbleGumAttempts.Clear();
	}

	#endregion

	#region Content

	public void BannerShow(string category, string type)
	{
		m_analyticsManager.BannerShow(new Dictionary<string, object> { { "category", category }, { "type", type } });
	}

	public void RecipeLike(string recipe)
	{
		m_analyticsManager.RecipeLike(new Dictionary<string, object> { { "recipe", recipe } });
	}

	public void ShareRecipe(RecipeConfig recipe)
	{
		m_analyticsManager.RecipeSharedSavedEvent(new Dictionary<string, object> { { "Recipe ID", recipe.Name } });
	}

	public void ShowDeepLinkRecipe(string recipe)
	{
		m_analyticsManager.ShowDeepLinkRecipeEvent(new Dictionary<string, object> { { "recipe", recipe } });
	}

	#endregion

	private void ItemSentHandler(SocialItemType type, string[] ids)
	{
		// The receiver ids are joined with commas; an empty array gives an empty string.
		string sendTo = string.Join(",", ids);
		// Invites and life requests get their own events; every other item type is reported as a
		// gift, with the type name as the reason.
		switch (type)
		{
			case SocialItemType.Invite:
				m_analyticsManager.InviteSentEvent(new Dictionary<string, object> { { "Send To", sendTo }, { "Invite from", GameManager.Inst.State.ToString() } });
				break;
			case SocialItemType.LifeRequest:
				m_analyticsManager.RequestSentEvent(new Dictionary<string, object> { { "Request ID", type.ToString() }, { "Send To", sendTo } });
				break;
			default:
				m_analyticsManager.GiftSentEvent(new Dictionary<string, object> { { "Gift Reason", type.ToString() }, { "Gift Receiver", sendTo } });
				break;
		}
	}

	private static Dictionary<string, object> InappParameters(InappSettings inapp, InappProduct product, float multiplier, InappActionType action)
	{
		return new Dictionary<string, object>
		{
			{ "Item Type", action.ToString() },
			{ "Item ID", inapp.Key },
			{ "Item Amount", (int)(inapp.PurchaseAmount * multiplier) },
			{ "Price", product.Price },
			{ "Currency", product.CurrencyCode },
			{ "Level ID", UnlockedLevel() }
		};
	}

	/// <summary>
	/// The number of the furthest level open to the player, -1 when none is.
	/// </summary>
	private static int UnlockedLevel()
	{
		// Available is null when no level is open, which yields -1.
		return ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1;
	}
}
