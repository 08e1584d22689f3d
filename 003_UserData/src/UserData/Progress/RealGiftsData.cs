/*
 * Tracks the real-gift in-app action: the gift currently offered, when each offer started, and
 * bought gifts waiting for delivery. InternalInitialize must run first, because availability and
 * remaining time read the balance it stores. The usual path is InitCurrentRealGift, then
 * IsNewRealGiftAvailable or ForceRealGift, then StartRealGiftAction to start the timer, then
 * RealGiftPurchase to queue the gift.
 */
using Core;
using FullSerializer;
using GameData.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UserData.Settings;

namespace UserData.Progress
{
  public class RealGiftsData
  {

    /// <summary>
    /// True only while no action has started in this save and a new gift is available.
    /// </summary>
    public bool ForceRealGift
    {
      get
      {
        return !m_firstInitRealGifts && IsNewRealGiftAvailable("");
      }
    }

    [Obsolete("Use GiftsWaitingList instead")]
    public int PurchaseId { get; set; }

    public bool Showed { get; set; }

    [Obsolete("Use GiftsWaitingList instead")]
    public List<string> WaitingList { get; set; }

    public List<RealGiftData> GiftsWaitingList { get; set; }

    [fsIgnore]
    public string CurrentRealGiftItem { get; private set; }

    [fsIgnore]
    public List<string> CurrentRealGiftIcons { get; private set; }

    [fsIgnore]
    public string CurrentPurchasePackage { get; private set; }

    [fsIgnore]
    public int CurrentRealGiftBonusMoney { get; private set; }

    [fsProperty]
    private Dictionary<string, DateTime> m_realGifts = null;

    [fsProperty]
    private bool m_firstInitRealGifts = false;

    [fsProperty]
    private bool m_firstEggGained = false;

    private Balance m_balance = null;


    public RealGiftsData()
    {
      m_realGifts = new Dictionary<string, DateTime>();
      GiftsWaitingList = new List<RealGiftData>();
      Showed = false;
    }

    public Duration ActionRemainedTime
    {
      get
      {
        if (m_realGifts.Count > 0)
        {
          // Measures from the most recent start time: a 24-hour action started 10 hours ago leaves
          // 14 hours, and the result goes negative once the duration has passed.
          var action = m_realGifts.OrderBy(x => x.Value).Last();
          return (Duration)((TimeSpan)m_balance.Settings.General.InappsSettings.Actions[InappActionType.RealGift].Duration - (DateTime.Now - action.Value));
        }
        return default(Duration);
      }
    }

    public void InternalInitialize(Balance balance, Profile profile)
    {
      m_balance = balance;
      // && binds tighter than ||, so the egg counts as gained when the tutorial is enabled and its
      // EggGained step is set, or when the current level index is above 8 whatever the tutorial
      // state.
      if(profile.Tutorial.IsEnabled && profile.Tutorial[TutorialType.EggGained] || profile.Levels.CurrentIndex > 8)
      {
        m_firstEggGained = true;
      }

      if(GiftsWaitingList == null)
      {
        GiftsWaitingList = new List<RealGiftData>();
      }

      // Moves gift names from the obsolete list into GiftsWaitingList, all with the single old
      // PurchaseId, then clears the old fields so this migration does not repeat.
      if (WaitingList != null && WaitingList.Count > 0)
      {
        foreach (var gift in WaitingList) {
          var data = new RealGiftData(gift, "");
          data.PurchaseId = PurchaseId;
          GiftsWaitingList.Add(data);
        }
        WaitingList.Clear();
        PurchaseId = 0;
      }
    }

    public void InitCurrentRealGift(string name, string purchasePackage, string pictures, int bonusMoney)
    {
      CurrentRealGiftItem = name;
      CurrentPurchasePackage = purchasePackage;
      // Splits only on a semicolon followed by a space: "a.png; b.png" gives two icons, but
      // "a.png;b.png" stays one.
      CurrentRealGiftIcons = pictures.Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries).ToList();
      CurrentRealGiftBonusMoney = bonusMoney;
    }

    public bool IsNewRealGiftAvailable(string name)
    {
      if (!m_balance.Settings.General.InappsSettings.Actions[InappActionType.RealGift].Enable || !m_firstEggGained)
      {
        return false;
      }

      if (string.IsNullOrEmpty(CurrentRealGiftItem))
      {
        return false;
      }

      if ((TimeSpan)ActionRemainedTime > TimeSpan.Zero || GiftsWaitingList.Count > 0) {
        return false;
      }

      // This class only adds or overwrites start times, so once any action has started this check
      // keeps returning false.
      if (m_realGifts.Count > 0) {
        return false;
      }
      return true;
    }

    public void EggGained()
    {
      m_firstEggGained = true;
    }

    public void StartRealGiftAction()
    {
      // Dictionary.Add throws if this gift name already has an entry.
      m_realGifts.Add(CurrentRealGiftItem, DateTime.Now);
      m_firstInitRealGifts = true;
    }

    public RealGiftData RealGiftPurchase()
    {
      var data = new RealGiftData(CurrentRealGiftItem, "");
      GiftsWaitingList.Add(data);
      // DateTime.MinValue makes this entry the oldest, so ActionRemainedTime stops measuring from
      // it.
      m_realGifts[CurrentRealGiftItem] = DateTime.MinValue;

      return data;
    }
  }

  public class RealGiftData
  {

    public string GiftName { get; set; }

    public string Action { get; set; }

    public int PurchaseId { get; set; }

    public RealGiftData(string giftName, string action)
    {
      GiftName = giftName;
      Action = action;
    }

  }
}
