/*
 * Keeps three BonusStatus timers and a DeviceLevel for one device. The string constructor ignores
 * its argument and builds three bonuses with 12-hour intervals and a level capped at 2. Update
 * passes the frame delta to each bonus, and the two flags scan the list for a bonus that is Ready
 * but not Idle, or for one that is not Ready.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData;
using System;

namespace World
{
	public class BonusGroup : IUpgradable
	{
		/// <summary>
		/// Leaves Level and Bonuses null, so Update and both flags throw on an object built this
		/// way.
		/// </summary>
		public BonusGroup()
		{
		}
		
		public BonusGroup(string param)
		{
			Level = new DeviceLevel(2);
			
			var t = new TimeSpan(12, 0, 0);
			Bonuses = new List<BonusStatus>() { new BonusStatus("BONUS_1", t), 
				new BonusStatus("BONUS_2", t), 
				new BonusStatus("BONUS_3", t) };
		}
		
		public DeviceLevel Level { get; private set; }
		
		public List<BonusStatus> Bonuses { get; private set; }
		
		public BonusStatus[] All { get {return Bonuses.ToArray(); } }
		public BonusStatus this[int num] { get { return Bonuses[num]; } }
		
		public void Update(float deltaT)
		{
			foreach (var b in Bonuses)
			{
				b.Update(deltaT);
			}
		}
		
		public bool HasReadyBonus {
			get {
				for (int i = 0; i < Bonuses.Count; i++) {
					var s = Bonuses[i];
					if (s.Ready && !s.Idle) { return true; }
				}
				return false;
			}
		}
		
		public bool BonusInProgress {
			get {
				foreach (var bs in Bonuses) {
					if (!bs.Ready) { return true; }
				}
				return false;
			}
		}
	}
}
