/*
 * Records every bonus-game attempt with its type and time, and works out counts and the not-paid
 * rule from that list. IsTimeForNotPaidType is true when none of the last three attempts is
 * "Money", or when the last "Money" attempt is more than three days old.
 */
namespace UserData.Progress
{
  using FullSerializer;
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using UserData.Settings;

  /// <summary>
  /// Прогрес по бонус игре, имеет ли пользовать бесплатную попытку
  /// </summary>
  public class RandomBoxData
  {
    [fsProperty]
    private List<AttemptData> m_allAttempts = null;

    public int AttemptsCount { get { return m_allAttempts.Count; } }
    public int PayedAttemptsCount { get { return m_allAttempts.Count(a => a.Type == "Money"); } }

    public bool AttemptAfterFirstPurchase { get; private set; }

    public bool IsTimeForNotPaidType   // проверка на срок действия привелегированного набора
    {
      get
      {
        int attemtsCount = m_allAttempts.Count;
        if (attemtsCount < 3)  // если попыток меньше 3, нет смысла проверять условия 
        {
          return false;
        }

        // Example: attempts [Money, Video, Video, Video] give true, since none of the last three
        // is Money.
        if (m_allAttempts[attemtsCount - 1].Type != "Money" &&
          m_allAttempts[attemtsCount - 2].Type != "Money" && 
          m_allAttempts[attemtsCount - 3].Type != "Money")
        {
          return true;
        }

        AttemptData lastSpendedAttempt = m_allAttempts.LastOrDefault(a => a.Type == "Money");

        // Reached only when one of the last three attempts is Money, so a Money attempt is found;
        // it returns true only if that attempt is older than three days.
        if(lastSpendedAttempt != null && lastSpendedAttempt.DateTime < DateTime.Now - new TimeSpan(3, 0, 0, 0))
        {
          return true;
        }

        return false;
      }
    }

    public RandomBoxData()
    {
      m_allAttempts = new List<AttemptData>();
    }

    public void NewAttempt(string type)
    {
      m_allAttempts.Add(new AttemptData(type));
    }

    public void NewAttemptAfterFirstPurchase()
    {
      AttemptAfterFirstPurchase = true;
    }

    [Serializable]
    public class AttemptData
    {
      public string Type { get; set; }
      public DateTime DateTime { get; set; }

      public AttemptData(string type)
      {
        Type = type;
        // Stored as local DateTime.Now, the same clock the three-day check uses.
        DateTime = DateTime.Now;
      }
    }
  }
}
