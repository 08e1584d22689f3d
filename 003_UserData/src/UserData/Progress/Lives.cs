/*
 * Keeps the player's life count, which refills one life at a time after the respawn interval minus
 * the largest redeem time of any bought respawn device, plus a separate invulnerability end time.
 * InternalInitialize must run first: it stores the balance and profile that Update, RemoveLive and
 * AddLives read, rebuilds the redeem time and credits lives earned while away. LastLiveSpawned is
 * where the refill timer started, and DateTime.MinValue marks it stopped once the count reaches
 * LivesMax.
 */
using Core;
using System;
using System.Collections.Generic;
using UserData.Settings;
using FullSerializer;
using Utility;
using Object = UnityEngine.Object;

namespace UserData.Progress
{
	public class Lives
	{
		Settings.Balance m_balance = null;
		GameData.Progress.Profile m_profile = null;

		/// <summary>
		/// FullSerializer serializes this field even though it is private. While it lies in the
		/// past, IsInvulnerabilityMode is false and AddInvulnerability counts from now.
		/// </summary>
		[fsProperty]
		private System.DateTime m_endInvulnerabilityTime = System.DateTime.MinValue;

        /// <summary>
        /// This is subtracted from LiveRespawnIntervasl wherever a refill is due, and it is rebuilt
        /// on each InternalInitialize.
        /// </summary>
        Duration m_redeemTime;

        public int CurrectNumber { get; private set; }
		public bool SpendLastInChuzzels { get; set; }
		public System.DateTime LastLiveSpawned { get; set; }

		public Dictionary<LiveType, int> AddedLives { get; set; }
		
		public Duration TimeToNextLive => 
            LastLiveSpawned + m_balance.Settings.General.LiveRespawnIntervasl - m_redeemTime - System.DateTime.Now;
		public Duration RedeemTime => m_redeemTime;
		public bool IsInvulnerabilityMode => System.DateTime.Now < m_endInvulnerabilityTime;
		public string InvulnerabilityTimerString
		{
			get
			{
				if (IsInvulnerabilityMode)
				{
					var ts = m_endInvulnerabilityTime - System.DateTime.Now;
					var str = "";
					// Days are folded into hours, so 1 day 3 h 5 min 9 s shows as "27:05:09".
					var hours = ts.Days * 24 + ts.Hours;
					str += (hours < 10 ? "0" : "") + hours;
					str += ":";
					str += (ts.Minutes < 10 ? "0" : "") + ts.Minutes;
					str += ":";
					str += (ts.Seconds < 10 ? "0" : "") + ts.Seconds;
					return str;
				}
				return "";
			}
		}


		public Lives()
		{
			AddedLives = new Dictionary<LiveType, int>();
		}

		public void InternalInitialize(Settings.Balance balance, GameData.Progress.Profile profile)
		{
			m_balance = balance;
			m_profile = profile;
			// Devices bought after loading raise the redeem time through this handler, which never
			// lowers it.
			m_profile.Items.OnItemStatusChanged += OnItemStatusChangedHandler;
			SpendLastInChuzzels = false;

			// Keeps the largest redeem time of any bought device on load, as the status handler
			// does.
			m_redeemTime = new Duration();
			var items = m_profile.Items.All.FindAll(c => c.Config is LiveRespawnDeviceConfig && c.Status == ItemStatus.Bought);
			foreach (var item in items)
			{
				var config = item.Config as LiveRespawnDeviceConfig;
				if (m_redeemTime.Span < config.TimeRedeem.Span)
				{
					m_redeemTime = config.TimeRedeem;
				}
			}


			if (CurrectNumber < balance.Settings.General.LivesMax)
			{
				// Credits refills earned while the game was closed. The timer advances by one
				// interval per life, so leftover time carries into the next life.
				while (System.DateTime.Now > LastLiveSpawned - m_redeemTime + balance.Settings.General.LiveRespawnIntervasl 
					&& CurrectNumber < balance.Settings.General.LivesMax)
				{
					LastLiveSpawned = LastLiveSpawned - m_redeemTime + balance.Settings.General.LiveRespawnIntervasl;
					CurrectNumber++;
				}
			}
		}

		private void OnItemStatusChangedHandler(Item item, ItemStatus status)
		{
			if (item.Config is LiveRespawnDeviceConfig && item.Status == ItemStatus.Bought)
			{
				var config = item.Config as LiveRespawnDeviceConfig;
				if (m_redeemTime.Span < config.TimeRedeem.Span)
				{
					m_redeemTime = config.TimeRedeem;
				}
			}
		}

		public void Update(float delta)
		{
			if (CurrectNumber < m_balance.Settings.General.LivesMax)
			{
				// Example: interval 30 min, redeem 10 min, timer at 12:00, now 12:45, with 3 of 5
				// lives. 12:20 gives 4 and 12:40 gives 5, then the cap ends the loop and the timer
				// is stopped.
				while (System.DateTime.Now > LastLiveSpawned + m_balance.Settings.General.LiveRespawnIntervasl - m_redeemTime)
				{
					LastLiveSpawned += m_balance.Settings.General.LiveRespawnIntervasl - m_redeemTime;
					CurrectNumber++;
					if (CurrectNumber == m_balance.Settings.General.LivesMax)
					{
						break;
					}
				}

				if (CurrectNumber == m_balance.Settings.General.LivesMax)
				{
					LastLiveSpawned = System.DateTime.MinValue;
				}
			}
		}

		public void RemoveLive(int number = 1)
		{
			Logger.Log("remove live " + number);
			// A stopped timer starts now. A running timer whose next life is already due restarts
			// from now; otherwise it keeps its partial progress.
			if (LastLiveSpawned != System.DateTime.MinValue)
			{
				if (System.DateTime.Now > LastLiveSpawned + m_balance.Settings.General.LiveRespawnIntervasl - m_redeemTime && CurrectNumber <= m_balance.Settings.General.LivesMax)
				{
					LastLiveSpawned = System.DateTime.Now;
				}
			}
			else
			{
				LastLiveSpawned = System.DateTime.Now;
			}
			// The count is lowered before the check, so the exception leaves it negative.
			CurrectNumber -= number;

			if (CurrectNumber < 0)
			{
				throw new System.Exception("Remove TOO DAMN HIGH number of live " + number + " NOW YOU ARE DEAD");
			}
		}

		public void ResetTimeAtDefet()
		{
			LastLiveSpawned = System.DateTime.Now;
		}

		public void ResetTimeToMin()
		{
			LastLiveSpawned = System.DateTime.MinValue;
		}

		internal void SetLivesFromBalance()
		{
			// Adds a full LivesMax on top of the current count rather than setting it. For
			// example, 2 lives with a max of 5 become 7, which stops the timer.
			CurrectNumber += m_balance.Settings.General.LivesMax;
			if (CurrectNumber >= m_balance.Settings.General.LivesMax)
			{
				LastLiveSpawned = System.DateTime.MinValue;
			}
		}

		public void AddLives(LiveType liveType, int number = 1)
		{
			// AddedLives tallies grants per LiveType, and the count itself may go past LivesMax.
			if (!AddedLives.ContainsKey(liveType))
			{
				AddedLives[liveType] = number;
			}
			else
			{
				AddedLives[liveType] += number;
			}

			Logger.Log("add live " + number);
			CurrectNumber += number;
			if (CurrectNumber >= m_balance.Settings.General.LivesMax)
			{
				LastLiveSpawned = System.DateTime.MinValue;
			}
		}

		public void AddInvulnerability(int hours)
		{
			// An expired period restarts from now, while an active one is extended: 30 minutes
			// left plus 2 hours gives 2 h 30 min.
			if (System.DateTime.Now > m_endInvulnerabilityTime)
			{
				m_endInvulnerabilityTime = System.DateTime.Now + new global::System.TimeSpan(hours, 0, 0);
			}
			else
			{
				m_endInvulnerabilityTime += new global::System.TimeSpan(hours, 0, 0);
			}
		}

		public void ForceRemoveInvulnerability()
		{
			m_endInvulnerabilityTime = System.DateTime.Now;
		}
	}
}
