/*
 * Gates a reward chest behind a CoolDown and a key count. While the timer is Ready, keys arriving
 * through the wallet's OnMoneyCountChanged event add to Collected, capped at RqToOpen.Count. Once
 * Collected is full, ChooseReward pays one of three rewards, reports it to analytics, saves,
 * zeroes Collected and restarts the timer, which pauses collection until the interval runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData;
using GameData.Progress;
using UserData.Settings;
using UserData.Progress;
using System;

namespace World
{
	public class Daily : CoolDown
	{
		public Daily()
		{
			ProfileWrapper.Inst.Wallet.OnMoneyCountChanged += OnCurrencyIncome;
		}
		
		public Daily(TimeSpan interval)
			:base(interval)
		{
			Collected = 0;
			
			ProfileWrapper.Inst.Wallet.OnMoneyCountChanged += OnCurrencyIncome;
		}
		
		public int Collected { get; private set; }
		
		/// <summary>
		/// The target is 50 keys; with 45 collected, RqText reads 45/50 and RqPercent is 0.9.
		/// </summary>
		public QRec RqToOpen = new QRec(Currency.Keys, 50);
		
		public List<QRec> Rewards = new List<QRec>() { new QRec(Currency.Coins, 80), 
			new QRec(Currency.Dimonds, 5), 
			new QRec(Currency.Keys, 20) };
		
		public string RqText { 
			get { 
				return "" + Collected + "/" + RqToOpen.Count;
			} 
		}
		
		public float RqPercent 
		{
			get {
				return ((float)Collected / (float)RqToOpen.Count);
			}
		}

		public bool Enabled 
		{
			get {
				return Collected == RqToOpen.Count;
			} 
		}
		
		public void OnCurrencyIncome(Currency cur, int count)
		{
			foreach(var x in ProfileWrapper.Inst.Recipes.All) 
			{
				// Income is ignored while the previous level belongs to the Music_device recipe.
				if(x.Config.Levels.Contains(ProfileWrapper.Inst.Levels.PrevLevelId) && ((UserData.Settings.Config)x.Config).Name == "Music_device") {return;}
			}
			
			if(!Ready) {return;}
			if(RqToOpen.Type != cur) {return;}
			
			// Negative counts are dropped. Example: Collected 45 plus 10 keys gives 55, which is
			// clamped to 50.
			if(count < 0) {return;}
			
			Collected += count;
			Collected = Mathf.Clamp(Collected, 0, RqToOpen.Count);
		}
		
		public void ChooseReward(int reward_id)
		{
			if(!Ready) {return;}
			if(!Enabled) {return;}
			
			// reward_id indexes Rewards, so only 0, 1 or 2 are valid; any other value throws
			// ArgumentOutOfRangeException.
			var rew = Rewards[reward_id];
			ProfileWrapper.Inst.Wallet[rew.Type] += rew.Count;
			// Matches on the enum name. Each branch sends key and value strings in pairs and uses
			// -1 as level_unlock when no level is available.
			if(rew.Type.ToString() == "Coins")
			{
				PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent(
					"reception_coins",
					"itemType", "Currency",
					"itemID", "Coins",
					"amount", rew.Count.ToString(),
					"rewardReason", "daily_bonus",
					"coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Coins].ToString(),
					"level_unlock",(ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
				);
			}
			else if(rew.Type.ToString() == "Keys")
			{
				PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent(
					"reception_medals",
					"itemType", "Currency",
					"itemID", "Medals",
					"amount", rew.Count.ToString(),
					"rewardReason", "daily_bonus",
					"coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Keys].ToString(),
					"level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
				);
			}
			else if(rew.Type.ToString() == "Dimonds")
			{
				PuzzleAnalyticsManager.Inst.AnalyticsManager.CustomEvent(
					"reception_diamonds",
					"itemType", "Currency",
					"itemID", "Diamonds",
					"amount", rew.Count.ToString(),
					"rewardReason", "daily_bonus",
					"coinsBalance", ProfileWrapper.Inst.Wallet[Currency.Keys].ToString(),
					"level_unlock", (ProfileWrapper.Inst.Levels.Available != null ? ProfileWrapper.Inst.Levels.Available.Config.Number : -1).ToString()
				);	
			}
						
			ProfileWrapper.Save();
			
			// Collected is reset after the profile save and before Start, so GlobalStatus.I.Save
			// runs only once the new cooldown has begun.
			Collected = 0;
			Start();
						
			GlobalStatus.I.Save();
		}
	}
}
