/*
 * Repeating CoolDown that holds three randomly chosen games with fixed rewards. The interval
 * constructor caps the upgrade level at 1, draws the games and starts the timer. LevelWin and
 * LevelLose pass a result to every game whose LevelId matches and flag the cafe HUD. When the
 * timer ends, OnReady restarts it, draws a new set and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData;
using System;

namespace World
{
	public class GamesGroup : CoolDown, IUpgradable
	{
		public GamesGroup()
		{
		}
		
		public GamesGroup(TimeSpan interval)
			:base(interval)
		{
			Level = new DeviceLevel(1);
			
			Set();

			Start();
		}
		
		public DeviceLevel Level { get; private set; }
	
		public List<GameState> Games { get; private set; }
		
		public GameState[] All { get {return Games.ToArray(); } }
		public GameState this[int num] { get {return Games[num]; } }
		
		#region Interaction
		
		public void LevelWin(int ID)
		{
			foreach (var g in Games) {
				if(g.LevelId != ID) {continue;}
				g.Win();
				CafeHud.NeedShowMusicDevice = true;
			}
		}
		
		public void LevelLose(int ID)
		{
			foreach (var g in Games) {
				if(g.LevelId != ID) {continue;}
				g.Loose();
				CafeHud.NeedShowMusicDevice = true;
			}
		}
		
		#endregion

		/// <summary>
		/// Takes the level count from the first recipe named Music_device. With fewer than 3 levels
		/// it logs an error and leaves Games as it was, which is null on first construction.
		/// </summary>
		private void Set()
		{
			var levelCount = 0;
			foreach(var rec in ProfileWrapper.Inst.Recipes.All) {
				if(((UserData.Settings.Config)rec.Config).Name == "Music_device") {
					levelCount = rec.Config.Levels.Count;
					break;
				}
			}
			
			if(levelCount<3) {Debug.LogError("Error");return;}
			
			var levelIndices = new List<int>();
			// This loop ends only because at least 3 distinct values exist. With levelCount equal to 3 it
			// has to draw until it gets 0, 1 and 2 in some order.
			while(levelIndices.Count != 3) {
				// Random.Range with int arguments excludes the upper bound, so levelCount 5 gives
				// values 0 to 4.
				int val = UnityEngine.Random.Range(0, levelCount);
				if(!levelIndices.Contains(val)) {
					levelIndices.Add(val);
				}
			}
			
			Games = new List<GameState>() { 
				new GameState(levelIndices[0]) { 
					Rewards = new List<QRec>(){new QRec(UserData.Settings.Currency.Coins, 100)},
					StarNumber = 0
				}, 
				new GameState(levelIndices[1]) { 
					Rewards = new List<QRec>(){new QRec(UserData.Settings.Currency.Keys, 5)},
					StarNumber = 1
				}, 
				new GameState(levelIndices[2]) { 
					Rewards = new List<QRec>(){new QRec(UserData.Settings.Currency.Keys, 20)},
					StarNumber = 2
				} 
			};
		}
		
		/// <summary>
		/// Check calls this right after the state becomes Ready, and Start sets it back to
		/// InProgress at once.
		/// </summary>
		protected override void OnReady ()
		{
			Debug.Log("Ready New Games Set");
			
			Start();
			Set();
			
			GlobalStatus.I.Save();
		}
	}
}
