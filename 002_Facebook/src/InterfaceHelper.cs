/*
 * Extension methods that let a Currency value fetch its icon from Interface's Icons and its
 * balance from the wallet.
 */
using UnityEngine;
using UserData;
using UserData.Settings;

public static class InterfaceHelper
{
	public static Sprite GetSprite(this Currency currency)
	{
		return SingleBehaviour<Interface>.Inst.Icons.GetSprite(currency);
	}

	public static int GetCount(this Currency currency)
	{
		return ProfileWrapper.Inst.Wallet[currency];
	}
}
