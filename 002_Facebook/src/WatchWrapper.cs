/*
 * Exchanges state between the game and a paired watch. Start picks AndroidWear on Android, which
 * passes JSON to a Java proxy, and EmptyWatch elsewhere, which only logs it. SendDataToWatch
 * reports whether the money machine and random box are bought and adds their timing data.
 * MessageFromWatch parses a JSON array from the watch, applies each random, cash or voice entry to
 * the devices and to the profile's Wear prizes, then saves the profile and sends fresh state back.
 * m_watch is set in Start, so sending only works after Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using UserData.Progress;
using static GameData.Progress.Wear;
using UserData.Settings;

public partial class WatchWrapper : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static WatchWrapper Inst { get; private set; }

	interface IWatchPlatform
	{
		void SendDataToWatch(Dictionary<string, object> data);
	}

	IWatchPlatform m_watch;
	
	private void Awake()
	{
		Inst = this;
	}

	private void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
			m_watch = new AndroidWear();
		else
			m_watch = new EmptyWatch();
	}

	/// <summary>
	/// Passes -1 as the time to whichever of the two devices is bought, then saves and resends
	/// state.
	/// </summary>
	public void Reset()
	{
		MoneyMachine moneyMachine = GetBought<MoneyMachineConfig, MoneyMachine>();
		RandomBoxDevice randomBox = GetBought<RandomBoxDeviceConfig, RandomBoxDevice>();

		if (moneyMachine != null)
			moneyMachine.WatchMoneyGot(-1);
		if (randomBox != null)
			randomBox.WatchJustPlayed(-1);

		ProfileWrapper.Save();
		SendDataToWatch();
	}

	public void SendDataToWatch()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();

		MoneyMachine moneyMachine = GetBought<MoneyMachineConfig, MoneyMachine>();
		RandomBoxDevice randomBox = GetBought<RandomBoxDeviceConfig, RandomBoxDevice>();

		// Both flags are always sent. Dates and durations are added only for bought devices.
		data["moneyMashineBought"] = moneyMachine != null;
		data["randomBoxBought"] = randomBox != null;

		if (moneyMachine != null)
		{
			data["moneyMashineDate"] = moneyMachine.WatchStartAccumulation;
			data["moneyMashineCapacity"] = moneyMachine.Config.Capacity;
			data["moneyMashineDuration"] = moneyMachine.Config.WatchDuration.Total;
		}

		if (randomBox != null)
		{
			data["randomBoxDate"] = randomBox.WatchPrevTime;
			data["randomBoxDuration"] = randomBox.Config.WatchDuration.Total;
		}

		m_watch.SendDataToWatch(data);
	}

	public void MessageFromWatch(string jsonData)
	{
		Log("MESSAGE " + jsonData);

		// MiniJSON returns a List<object> for a JSON array, so the message must be an array of
		// objects. Anything else fails the cast.
		List<object> data = (List<object>)Facebook.MiniJSON.Json.Deserialize(jsonData);

		foreach (object item in data)
		{
			Dictionary<string, object> dict = (Dictionary<string, object>)item;

			Log("random=" + dict.ContainsKey("random"));
			Log("cash=" + dict.ContainsKey("cash"));
			Log("voice=" + dict.ContainsKey("voice"));

			// One item can carry several keys, and they are handled in this order. The save and
			// resend below run once, after all items.
			if (dict.ContainsKey("random"))
				HandleWatchRandombox((Dictionary<string, object>)dict["random"]);
			if (dict.ContainsKey("cash"))
				HandleMoneyMashine((Dictionary<string, object>)dict["cash"]);
			if (dict.ContainsKey("voice"))
				HandleWatchVoice(dict["voice"]);
		}

		ProfileWrapper.Save();
		SendDataToWatch();
	}

	void HandleWatchRandombox(Dictionary<string, object> data)
	{
		Log("HandleWatchRandombox");

		// MiniJSON yields whole numbers as long, so each value is unboxed to long before
		// narrowing. Unboxing straight to int would throw.
		PrizeType bonus = (PrizeType)(int)(long)data["bonus"];
		int count = (int)(long)data["count"];
		long time = (long)data["time"];

		Log("bonus=" + bonus);
		Log("count=" + count);
		Log("time=" + time);

		RandomBoxDevice randomBox = GetBought<RandomBoxDeviceConfig, RandomBoxDevice>();
		// No null check is made here, unlike in SendDataToWatch, so the box must be bought when
		// the message arrives.
		randomBox.WatchJustPlayed(time);

		ProfileWrapper.Inst.Wear.AddPrize(Device.Randombox, bonus, count);
	}

	void HandleMoneyMashine(Dictionary<string, object> data)
	{
		Log("HandleMoneyMashine");

		int count = (int)(long)data["count"];
		long time = (long)data["time"];

		Log("count=" + count);
		Log("time=" + time);

		MoneyMachine moneyMachine = GetBought<MoneyMachineConfig, MoneyMachine>();
		moneyMachine.WatchMoneyGot(time);

		ProfileWrapper.Inst.Wear.AddPrize(Device.Cashbox, PrizeType.Coins, count);
	}

	/// <summary>
	/// The payload is not read. The coin count comes from the balance settings.
	/// </summary>
	void HandleWatchVoice(object data)
	{
		Log("HandleWatchVoice");

		int count = BalanceWrapper.Inst.Settings.General.WatchVoiceCount;

		Log("count=" + count);

		ProfileWrapper.Inst.Wear.AddPrize(Device.Voice, PrizeType.Coins, count);
	}

	void Log(string message)
	{
		Debug.Log("[WATCH_WRAPPER] " + message);
	}

	/// <summary>
	/// Built once in Start. The named Java class must exist in the Android build.
	/// </summary>
	class AndroidWear : IWatchPlatform
	{
		AndroidJavaClass m_watchClass;

		public AndroidWear()
		{
			m_watchClass = new AndroidJavaClass("org.elnotor.puzzle.UnityProxy");
		}

		public void SendDataToWatch(Dictionary<string, object> data)
		{
			m_watchClass.CallStatic("sendCurrentStateToWatch", Facebook.MiniJSON.Json.Serialize(data));
		}
	}

	class EmptyWatch : IWatchPlatform
	{
		public void SendDataToWatch(Dictionary<string, object> data)
		{
			Debug.Log("Watch not found on current platform!\n" + Facebook.MiniJSON.Json.Serialize(data));
		}
	}
}
