/*
 * Keeps one static Profile for the game, loaded on first use from a JSON file in
 * persistentDataPath, with a reserve copy as a fallback when the main file cannot be parsed. Save
 * waits for any earlier background save, then starts a worker thread that copies the current file
 * to the reserve path and writes the profile, and it records the save time in PlayerPrefs. Each
 * write leaves a compressed copy behind when it differs from the last one, and
 * WaitAndUpdateProfileCoroutine takes that copy each frame and sends it to ClientManager with
 * LastSave. Wallet helpers check or deduct currency, and achievement events of the loaded profile
 * are reported to Google Play Games.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Globalization;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using GameData.Progress;

using Core.Serialization;
using Core.Utility;

using UserData.Progress;
using UserData.Settings;

public static class ProfileWrapper
{
	public static event Action OnPreReplaceProfile;
	public static event Action OnPostReplaceProfile;
	public static event Action OnProfileLoaded;
	
	const string SaveKey = "profile";
	const string DateKey = "profile_date";
	
	/// <summary>
	/// Null until the first Inst access, Load, LoadNew or ReplaceProfile.
	/// </summary>
	static Profile s_inst = null;
	static string s_filePath = Application.persistentDataPath + "/profile.json";
	static string s_filePathRsv = Application.persistentDataPath + "/profile_rsv.json";
	
	static Thread s_saveThread = null;
	/// <summary>
	/// Compressed copy waiting to be uploaded; empty means nothing is pending. SaveThread sets it
	/// and the coroutine clears it.
	/// </summary>
	static string s_compressedCopy = string.Empty;
	
	/// <summary>
	/// Last compressed copy produced, so that an unchanged profile is not queued for upload again.
	/// </summary>
	static string s_lastSaved = string.Empty;
	
	public static Profile Inst
	{
		get
		{
			if (s_inst == null)
				Load();
			return s_inst;
		}
	}
	
	/// <summary>
	/// Returns DateTime.MinValue until a save has stored a date. Save and SaveSync write the stored
	/// value from UtcNow in invariant culture.
	/// </summary>
	public static DateTime LastSave
	{
		get
		{
			return DateTime.Parse
			(
				PlayerPrefs.GetString(DateKey, DateTime.MinValue.ToString(CultureInfo.InvariantCulture)),
				CultureInfo.InvariantCulture
			);
		}
	}
	
	public static string FilePath
	{
		get
		{
			return s_filePath;
		}
	}
	
	public static string FilePathRsv
	{
		get
		{
			return s_filePathRsv;
		}
	}
	
	public static void ReplaceProfile(Profile conflicted)
	{
		ActionUtility.SafeInvoke(OnPreReplaceProfile);
		s_inst = conflicted;
		s_inst.AchievementsData.OnGotAchievement += OnGotAchievementHandler; 
		s_inst.AchievementsData.OnIncrementAchievement += OnIncrementAchievementHandler; 
		// A background save still running finishes first. This one writes on the calling thread
		// and does not update the stored save date.
		if (s_saveThread != null && s_saveThread.IsAlive)
		{
			s_saveThread.Join();
		}
		SaveThread();
		ActionUtility.SafeInvoke(OnPostReplaceProfile);
	}
	
	public static bool CanResRem(QRec request)
	{
		return CanResRem(request.Type, request.Count);
	}
	
	/// <summary>
	/// Fails only when the balance is below the amount, so a balance of 50 with a request of 50
	/// returns true.
	/// </summary>
	public static bool CanResRem(Currency type, int ammount)
	{
		if (Inst.Wallet[type] < ammount)
			return false;
		return true;
	}
	
	public static bool TryResRem(QRec request)
	{
		return TryResRem(request.Type, request.Count);
	}
	
	/// <summary>
	/// The wallet is changed and a background save started only on success. On failure nothing
	/// changes.
	/// </summary>
	public static bool TryResRem(Currency type, int ammount)
	{
		bool ret = CanResRem(type, ammount);
		if (ret)
		{
			Inst.Wallet[type] -= ammount;
			Save();
		}
		return ret;
	}

	/// <summary>
	/// With no main file, a new profile is created and saved at once. If the main file exists but
	/// Profile.Load returns null, the file is deleted and the reserve file is tried.
	/// </summary>
	public static void Load()
	{		
		using (StreamReader file = GetStream())
		{
			if (file == null)
			{
				LoadNew(GameManager.Inst);
				Save();
				Debug.LogError("Stream NULL");
			}
			else
			{
				s_inst = Profile.Load(file, BalanceWrapper.Inst, GameManager.Inst, false);
			}
			if (s_inst == null)
			{
				if (file != null)
				{
					// The reader is closed first so its open handle does not block deleting the
					// file.
					file.Close();
					File.Delete(s_filePath);
				}

				Debug.Log("ProfileException: checking reserve profile");

				// GetStream returns null when no reserve file exists, and that null reaches
				// Profile.Load just as it does in LoadNew.
				using (StreamReader fileReserve = GetStream(true))
				{
					Debug.Log("Loading reserve profile");
					s_inst = Profile.Load(fileReserve, BalanceWrapper.Inst, GameManager.Inst, true);
				}
			}
		}
		
		ActionUtility.SafeInvoke(OnProfileLoaded);

		// A profile with no name takes the device model.
		if (s_inst.FacebookName == null)
		{
			s_inst.FacebookName = SystemInfo.deviceModel;
		}
		
		// ReplaceProfile subscribes these handlers too. LoadNew called alone does not.
		s_inst.AchievementsData.OnGotAchievement += OnGotAchievementHandler; 
		s_inst.AchievementsData.OnIncrementAchievement += OnIncrementAchievementHandler; 
	}

	public static void LoadNew(IGameConnector connector = null)
	{
		s_inst = Profile.Load(null, BalanceWrapper.Inst, connector, true);
	}
	
	/// <summary>
	/// Join blocks the caller until the earlier write ends, so two threads never write the files at
	/// the same time.
	/// </summary>
	public static void Save()
	{		
		// Only one background save runs; a newer save waits for the one in progress.
		if (s_saveThread != null && s_saveThread.IsAlive)
		{				
			s_saveThread.Join();
		}
		
		// Reading Inst here makes any lazy Load run on the calling thread before the worker
		// starts.
		Profile inst = Inst;

		s_saveThread = new Thread(() => { SaveThread(); });
		s_saveThread.Start();	
		
		// The date is stored when the worker starts, not when the write finishes.
		PlayerPrefs.SetString(DateKey, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}
	
	static void SaveSync()
	{			
		SaveThread();
		
		PlayerPrefs.SetString(DateKey, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Before overwriting, the current main file is copied to the reserve path, so the reserve
	/// holds the previous save. The old reserve is deleted first because File.Copy without
	/// overwrite throws when the target exists.
	/// </summary>
	static void SaveThread()
	{	  				
		if (File.Exists(s_filePath))
		{			
			if (File.Exists(s_filePathRsv))
			{
				File.Delete(s_filePathRsv);
			}
			
			File.Copy(s_filePath, s_filePathRsv);
		}
		
		string compressedCopy;
		
		Serializer.SaveToFileAndGetCompressedCopy(s_filePath, Inst, out compressedCopy, false);
		
		// Only a changed copy is queued. A save with identical content leaves any pending copy as
		// it is.
		if (compressedCopy != s_lastSaved)
		{
			s_compressedCopy = compressedCopy;
			s_lastSaved = compressedCopy;
		}
	}
	
	/// <summary>
	/// Returns the copy still waiting for upload, or serializes the profile afresh when none is
	/// pending.
	/// </summary>
	public static string GetCompressedCopy()
	{
		if (!string.IsNullOrEmpty(s_compressedCopy))
		{
			return s_compressedCopy;
		}
		return Serializer.Serialize(Inst, true);
	}
	
	public static IEnumerator WaitAndUpdateProfileCoroutine()
    {
    	// Runs for as long as the coroutine is kept, checking once per frame.
    	while (true)
		{		
			// Taken and cleared in one step, so a copy the save thread writes meanwhile is kept.
			string compressedCopy = Interlocked.Exchange(ref s_compressedCopy, string.Empty);
			if (!string.IsNullOrEmpty(compressedCopy))
			{
				ClientManager.Inst.UpdateProfile(compressedCopy, LastSave);
			}
			yield return null;
		}
    }
	
	/// <summary>
	/// Returns null when the file is missing. The caller owns and disposes the reader.
	/// </summary>
	static StreamReader GetStream(bool reserve = false)
	{
		string usedPath = reserve ? s_filePathRsv : s_filePath ;
		if (File.Exists(usedPath))
		{
			return new StreamReader(File.OpenRead(usedPath));
		}

	    return null;
	}

	/// <summary>
	/// Accessing Inst here loads the profile if it is not loaded yet, then deletes it and both
	/// files.
	/// </summary>
	public static void Reset()
	{
		Inst.Delete();
		if (File.Exists(s_filePath))
		{
			File.Delete(s_filePath);
		}

	    if (File.Exists(s_filePathRsv))
		{
			File.Delete(s_filePathRsv);
		}
	}
	
	
	/// <summary>
	/// A FirstPurchase stays only while its tweak is on and no real gift item is set. Otherwise it
	/// becomes OneTimeEveryInappBonus when that tweak is on and key differs from the current
	/// purchase package. Otherwise it becomes None. Both tweaks default to true, and other actions
	/// pass through unchanged.
	/// </summary>
	public static InappActionType GetCurrentPurchaseAction(string key = "")
	{
		InappActionType inappAction = Inst.PurchasesData.GetCurrentAction(key);
		switch(inappAction)
		{
			case InappActionType.FirstPurchase:
				if (MixpanelWrapper.GetTweak<bool>("FirstPurchaseBonusEnable", true) && Inst.RealGiftsData.CurrentRealGiftItem == string.Empty)
				{
					return inappAction;
				}
				else if (MixpanelWrapper.GetTweak<bool>("EveryTypePurchaseBonusEnable", true) && Inst.RealGiftsData.CurrentPurchasePackage != key)
				{
					return InappActionType.OneTimeEveryInappBonus;
				}
				else
				{
					return InappActionType.None;
				}
			case InappActionType.OneTimeEveryInappBonus:
				if (MixpanelWrapper.GetTweak<bool>("EveryTypePurchaseBonusEnable", true) && Inst.RealGiftsData.CurrentPurchasePackage != key)
				{
					return inappAction;
				}
				else
				{
					return InappActionType.None;
				}
			default:
				return inappAction;
		}
	}
	
	private static void OnIncrementAchievementHandler(string key, int curSteps)
	{
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			var acheivement = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(key);
			if (acheivement != null)
			{
				if (acheivement.IsIncremental)
				{
					// For an incremental achievement, steps become a percentage: 3 steps of 12
					// reports 25.0. The result callbacks do nothing.
					double percent = 100.0 * curSteps / acheivement.TotalSteps;
					GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(key, percent, res => {} );
				}
				else
				{
					GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(key, 100.0, res => {} );
				}
			}
		}
	}
	
	private static void OnGotAchievementHandler(string key)
	{
		// Nothing is reported while the player is not signed in.
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(key, 100.0, res => {} );
		}
	}
	
	
}
