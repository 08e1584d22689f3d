/*
 * Upgrade counter for a device, running from 0 up to UpgradeMax and paid in coins: 700 at level 0,
 * 1500 at level 1 and 0 beyond that. TryUpgrade refuses at the cap, shows the not-enough-money
 * window when coins fall short, and otherwise calls Upgrade.
 */
using UnityEngine;
using GameData;
using UserData.Settings;

namespace World
{
	public class DeviceLevel
	{
		public int UpgradeMax = 2;
			
		public DeviceLevel()
		{
		}
		
		public DeviceLevel(int max)
		{
			Current = 0;
			UpgradeMax = max;
		}
		
		public int Current { get; private set; }
		
		/// <summary>
		/// Makes no checks of its own; TryUpgrade is the guarded path.
		/// </summary>
		public void Upgrade()
		{
			ProfileWrapper.Inst.Wallet[Currency.Coins] -= UpgradeCost;
			Current++;
			
			ProfileWrapper.Save();
			
			GlobalStatus.I.Save();
		}
		
		public int UpgradeCost {
			get {
				switch (Current) {
					case 0 : return 700;
					case 1 : return 1500;
					default : return 0;
				}
			}
		}
		
		public bool TryUpgrade()
		{
			if(UpgradeTop) {return false;}
			if(!UpgradeAvail) {
				DeviceCtrl.I.ShowNoEnoughMoneyWindow();
				return false;
			}
			
			Upgrade();
			return true;
		}
		
		public bool UpgradeTop { get { return Current < UpgradeMax ? false : true; } }
		public bool UpgradeAvail { get { return ProfileWrapper.CanResRem(Currency.Coins, UpgradeCost); } }
	}
}
