/*
 * Runs a timed random-box device. It is available once the config duration has passed since
 * PrevTime, and while it is bought Update sends the remaining time through OnTick every tick.
 * GetChanceCoefType picks which weight column applies, based on the attempt type and the history
 * in RandomBoxData. CheckPredefined returns a fixed prize when exactly one attempt is recorded.
 * GetItemToSelect makes a weighted random choice among the entries GetValues returns.
 */
namespace UserData.Progress
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  using UserData.Settings;
  using Core.Utility;

  public class RandomBoxDevice : Item<RandomBoxDeviceConfig>
  {
    public event Action<TimeSpan> OnTick;

    /// <summary>
    /// Goes negative once the time is up; after Reset, PrevTime is MinValue, so the value is very
    /// negative and IsAvailable is true.
    /// </summary>
    public TimeSpan RemainingTime { get { return Config.Duration - (DateTime.Now - PrevTime); } }

    public bool IsAvailable
    {
      get
      {
        return RemainingTime.CompareTo(TimeSpan.Zero) <= 0;
      }
    }
    public DateTime PrevTime { get; set; }
    public long WatchPrevTime { get; set; }

    public void JustPlayed()
    {
      PrevTime = DateTime.Now;
    }

    public void WatchJustPlayed(long when)
    {
      WatchPrevTime = when;
    }

    public void Reset()
    {
      PrevTime = DateTime.MinValue;
      WatchPrevTime = 0;
    }
    public List<RandomBoxDeviceContentConfigValue> GetValues()
    {
      // First throws if no content config has this device's level.
      var conf = Balance.GetConfigs<RandomBoxDeviceContentConfig>().First(a => a.Level == Config.Level);
      return conf.Contents;
    }

    public BubbleGumChanceCoefType GetChanceCoefType(string attemptType)
    {
      // Video always uses the ad weights, even before the not-paid check.
      if (attemptType == "Video")
      {
        return BubbleGumChanceCoefType.AdAttempt;
      }
      else
      {
        if (m_profile.RandomBoxData.IsTimeForNotPaidType)
        {
            return BubbleGumChanceCoefType.NotPaid;
        }

        if (attemptType == "Money")
        {
          // Example: PayedAttemptsCount 5 gives Perc75, 10 gives Perc50, and 15, 20 and so on give
          // Perc25; a count that is not a multiple of 5 falls through to Base.
          if (m_profile.RandomBoxData.PayedAttemptsCount > 0 && m_profile.RandomBoxData.PayedAttemptsCount % 5 == 0)
          {
            int count = m_profile.RandomBoxData.PayedAttemptsCount;

            switch (count) // Добавлена возможность в баллансе настраивать коэффициенты до 25% покупок
            {
                  case  5: return BubbleGumChanceCoefType.Perc75;
                  case 10: return BubbleGumChanceCoefType.Perc50;
                  default: return BubbleGumChanceCoefType.Perc25;
            }
          }
        }

      }

      return BubbleGumChanceCoefType.Base;
    }

    public RandomBoxDeviceContentConfigValue CheckPredefined(string attemptType)
    {
      // Returns a fixed prize only when exactly one attempt is recorded; otherwise it returns
      // null, meaning no fixed prize.
      if (m_profile.RandomBoxData.AttemptsCount == 1)
      {
        RandomBoxDeviceContentConfigValue firstPrize = new RandomBoxDeviceContentConfigValue();
        firstPrize.ContentCount = 1;
        firstPrize.ContentType = "HummerBonus"; 
        return firstPrize;
      }

       return null;
    }


    public RandomBoxDeviceContentConfigValue GetItemToSelect(List<RandomBoxDeviceContentConfigValue> variants, BubbleGumChanceCoefType chanceCoefType)
    {
      var random = new System.Random();
      float totalWeight = variants.Sum(a => a.ChanceCoefs[chanceCoefType]);//считаем общего кол-во шариков
      // Example: with weights 1 and 3 and a point of 2.0, the first bound (1) is not above the
      // point but the second (4) is, so the second entry is chosen.
      float point = totalWeight * (float)random.NextDouble();//сделате случайным образом точку, которая указывает на выпадение одного шарика из всех
      float upperBound = 0;
      foreach (var value in variants)//вычисляем в какой шарик попала точка, если точка не попала ни в один из шариков, то возвращаем последний
      {
        upperBound += value.ChanceCoefs[chanceCoefType];
        if (point < upperBound)
        {
          return value;
        }
      }
      // Reached when rounding leaves the point at or past the total, or when the total is 0; Last
      // throws if variants is empty.
      return variants.Last();
    }

    internal override void Update(float delta)
    {
      base.Update(delta);
      if (Status == ItemStatus.Bought)
      {
        ActionUtility.SafeInvoke(OnTick, RemainingTime);
      }
    }
  }
}
