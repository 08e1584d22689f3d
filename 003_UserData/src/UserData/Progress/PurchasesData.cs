/*
 * Records each in-app purchase and runs timed promotions keyed by InappActionType, each stored as
 * an end time in m_actions. A missing key means never started, DateTime.MaxValue means no expiry
 * and DateTime.MinValue means finished. InternalInitialize stores the balance, which StartAction
 * reads for durations, and starts the first-purchase and per-product bonus promotions if they are
 * absent. GetCurrentAction picks the promotion a purchase falls under, and NewPurchase records it
 * with that action and raises OnPurchase.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Utility;
using FullSerializer;
using Utility;
using UserData.Settings;
using System.Linq;

namespace UserData.Progress
{
	public class PurchasesData
	{
		public Action<string> OnPurchase;

		public int Count => m_purchases.Count;
		public int ParrotsSpent { get; set; }
		public string SpecialOfferType { get; set; }

        [fsProperty]
		private List<PurchaseData> m_purchases = null;
		[fsProperty]
		private Dictionary<InappActionType, DateTime> m_actions = null;

		/// <summary>
		/// Both indexers build a new filtered list on each call, so adding to or removing from it
		/// leaves the stored purchases unchanged.
		/// </summary>
		public List<PurchaseData> this[string key] => m_purchases.Where(a => a.Key == key).ToList();
		public List<PurchaseData> this[InappActionType type] => m_purchases.Where(a => a.CurrentAction == type).ToList();

		private Settings.Balance m_balance = null;

		public PurchasesData()
		{
			m_purchases = new List<PurchaseData>();
			m_actions = new Dictionary<InappActionType, DateTime>();
		}

		public void InternalInitialize(Settings.Balance balance)
		{
			m_balance = balance;

			// FirstPurchase starts only if the balance enables it, while the bonus starts
			// regardless. Neither restarts once present, even after FinishAction.
			if (!m_actions.ContainsKey(InappActionType.FirstPurchase) && m_balance.Settings.General.InappsSettings.Actions[InappActionType.FirstPurchase].Enable)
			{
				StartAction(InappActionType.FirstPurchase);
			}

			if (!m_actions.ContainsKey(InappActionType.OneTimeEveryInappBonus))
			{
				StartAction(InappActionType.OneTimeEveryInappBonus);
			}
		}

		public void NewPurchase(string key, int parrots, float price, string currency, InappActionType currentAction)
		{
			m_purchases.Add(new PurchaseData(key, price, currency, currentAction));
			ParrotsSpent += parrots;
			ActionUtility.SafeInvoke(OnPurchase, key);
		}

		public InappActionType GetCurrentAction(string key = "")
		{
			// Package offers try SpecialOffer before SpecialOffer2 and return the first one still
			// running.
			if (key == "offer_package")
			{
				if (m_actions.ContainsKey(InappActionType.SpecialOffer) && m_actions[InappActionType.SpecialOffer] > DateTime.Now)
				{
					return InappActionType.SpecialOffer;
				}
				else if (m_actions.ContainsKey(InappActionType.SpecialOffer2) && m_actions[InappActionType.SpecialOffer2] > DateTime.Now)
				{
					return InappActionType.SpecialOffer2;
				}
				else
				{
					return InappActionType.None;
				}
			}
			else
			{
				// FirstPurchase applies only while no purchase at all is recorded. The bonus
				// applies once per key: after "a" is bought under it, "a" gets None while other
				// keys still get the bonus.
				if (Count == 0 && m_actions.ContainsKey(InappActionType.FirstPurchase) &&
				    m_actions[InappActionType.FirstPurchase] > DateTime.Now)
				{
					return InappActionType.FirstPurchase;
				}
				else if(!m_purchases.Exists(a=>a.Key == key && a.CurrentAction == InappActionType.OneTimeEveryInappBonus) &&
				        m_actions.ContainsKey(InappActionType.OneTimeEveryInappBonus) && m_actions[InappActionType.OneTimeEveryInappBonus] > DateTime.Now)
				{
					return InappActionType.OneTimeEveryInappBonus;
				}
				else
				{
					return InappActionType.None;
				}
			}
		}

		public void StartAction(InappActionType actionType)
		{
			// A call for an action already present, including a finished one, changes nothing.
			if (!m_actions.ContainsKey(actionType))
			{
				var duration = m_balance.Settings.General.InappsSettings.Actions[actionType].Duration;
				DateTime endTime;
				// A non-positive configured duration means the promotion never expires.
				if (duration.Total <= 0)
				{
					endTime = DateTime.MaxValue;
				}
				else
				{
					endTime = DateTime.Now + (TimeSpan) duration;
				}
				m_actions.Add(actionType, endTime);
			}
		}

		public void FinishAction(InappActionType actionType)
		{
			if (m_actions.ContainsKey(actionType))
			{
				// Marks the action as used instead of removing it, so StartAction cannot start it
				// again.
				m_actions[actionType] = DateTime.MinValue;
			}
		}

		public TimeSpan GetActionRemainingTime(InappActionType actionType)
		{
			if (!m_actions.ContainsKey(actionType))
			{
				return (TimeSpan) new Duration() {Total = -1};
			}
			else if (m_actions[actionType] == DateTime.MaxValue)
			{
				return TimeSpan.MaxValue;
			}
			else if (m_actions[actionType] == DateTime.MinValue)
			{
				return TimeSpan.MinValue;
			}
			else return m_actions[actionType] - DateTime.Now;
		}

		public string GetActionRemainingTimeString(InappActionType actionType)
		{
			var timespan = GetActionRemainingTime(actionType);
			// Unlimited and finished promotions show no timer. Otherwise hours include days, so 1
			// day 2 h 3 min 4 s gives "26:03:04".
			if (timespan == TimeSpan.MaxValue || timespan == TimeSpan.MinValue)
			{
				return "";
			}
			else
			{
				var str = "";
				var hours = timespan.Days * 24 + timespan.Hours;
				str += (hours < 10 ? "0" : "") + hours;
				str += ":";
				str += (timespan.Minutes < 10 ? "0" : "") + timespan.Minutes;
				str += ":";
				str += (timespan.Seconds < 10 ? "0" : "") + timespan.Seconds;
				return str;
			}
		}

		public bool IsActionStarted(InappActionType actionType)
		{
			return m_actions.ContainsKey(actionType);
		}

		public bool IsActionAvailable(InappActionType actionType)
		{
			// True for unlimited and still-running promotions, false for finished or expired ones.
			return GetActionRemainingTime(actionType).TotalSeconds > 0;
		}

		public bool IsActionUsed(InappActionType actionType)
		{
			// The dictionary indexer throws KeyNotFoundException for a never-started action, so
			// check IsActionStarted first.
			return m_actions[actionType] == DateTime.MinValue;
		}
	}

	public class PurchaseData
	{
		public string Key { get; set; }
		public float Price { get; set; }
		public string Currency { get; set; }
		public DateTime DateTime { get; set; }
		public InappActionType CurrentAction { get; set; }

		public PurchaseData(string key, float price, string currency, InappActionType currentAction)
		{
			Key = key;
			Price = price;
			Currency = currency;
			// Stamped with the local time when the record is created.
			DateTime = DateTime.Now;
			CurrentAction = currentAction;
		}
	}
}
