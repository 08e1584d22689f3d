/*
 * Runs a cake device that, while it is bought and something listens for OnGenerateBubble, picks a
 * hidden visitor at intervals to show a bubble for. InternalInitialize sets a random interval and
 * an empty list of pending visitors. Update checks PrevTime against that interval, then picks a
 * visitor and adds it to CurrentCakeVisitors. Click raises OnCake and removes the visitor, and
 * GenerateCurrentBubbles raises the bubbles again for visitors still pending. A change to Bought
 * clears PrevTime, so the first Update after buying picks a visitor at once.
 */
namespace UserData.Progress
{
  using System;
  using System.Collections.Generic;
  using UserData.Settings;
  using Core.Utility;

  public class CakeDevice : Item<CakeDeviceConfig>
  {
    private bool m_isAvailable = true;//доступен ли прибор, если false - на приборе показывается время
    public DateTime PrevTime { get; set; }//предыдущее запоминаемое время
    /// <summary>
    /// Set once per InternalInitialize; Update waits this long after PrevTime before picking a new
    /// visitor.
    /// </summary>
    private TimeSpan m_duration;//длительность промежутка времени
    /// <summary>
    /// Visitors who got a bubble but have not been clicked yet; they are left out of new picks. The
    /// list is null until InternalInitialize creates it.
    /// </summary>
    private List<Visitor> m_currentCakeUsers = null;

    public event Action<CakeDevice> OnCake;//эвент, вызывается при клике
    public event Action<Visitor> OnGenerateBubble;
    public event Action<Visitor> OnGenerateCurrentBubble;

    public bool IsAvailable { get { return m_isAvailable; } }

    private Visitor m_prevVisitor;
    public Visitor Visitor { get { return m_prevVisitor; } }


    public List<Visitor> CurrentCakeVisitors { get { return m_currentCakeUsers; } }

    internal override void InternalInitialize(bool loaded = false)
    {
      Reset();

      // Next(700, 1300) returns 700 to 1299, so the factor runs from 0.7 to 1.299; for example, a
      // 10-minute interval becomes 7 to about 13 minutes.
      float factor = Item.s_random.Next(700, 1300) / 1000f;
      m_duration = new TimeSpan((long)(Config.Interval.Span.Ticks * factor));

      OnItemChangeStatus += OnItemChangeStatusHandler;
      m_currentCakeUsers = new List<Visitor>();
    }

    private void OnItemChangeStatusHandler(Item item, ItemStatus oldStatus)
    {
      if (item == this && Status == ItemStatus.Bought)
      {
        // With MinValue, PrevTime + m_duration is already in the past, so the next Update
        // generates a bubble straight away.
        PrevTime = DateTime.MinValue;
        m_isAvailable = true;
      }
    }

    internal override void Update(float delta)
    {
      base.Update(delta);

      // When nobody listens for bubbles, the timer does not move and no visitors are queued.
      if (Status == ItemStatus.Bought && OnGenerateBubble != null)
      {
        if (m_isAvailable && PrevTime + m_duration < DateTime.Now)
        {
          // The time is stored before the candidates are checked, so if no visitor qualifies the
          // next try still waits a full interval.
          PrevTime = DateTime.Now;

          List<Visitor> availableVisitors = new List<Visitor>();
          // Starts at 1, so the first visitor in the profile list is never picked;
          // GenerateCurrentBubbles also skips index 0.
          for (int i = 1; i < m_profile.Visitors.All.Count; i++)
          {
            if (m_profile.Visitors.All[i].Status == VisitorStatus.Hidden && !m_currentCakeUsers.Contains(m_profile.Visitors.All[i]))
              availableVisitors.Add(m_profile.Visitors.All[i]);
          }

          if (availableVisitors.Count > 0)
          {
            // Keeps the same visitor from coming up twice in a row unless it is the only
            // candidate; for example, candidates {A, B} with A picked last time leave only B.
            if (availableVisitors.Count > 1 && availableVisitors.Contains(m_prevVisitor))
              availableVisitors.Remove(m_prevVisitor);

            int index = Item.s_random.Next(0, availableVisitors.Count);
            ActionUtility.SafeInvoke(OnGenerateBubble, availableVisitors[index]);
            m_prevVisitor = availableVisitors[index];
            m_currentCakeUsers.Add(availableVisitors[index]);
          }
        }
      }
    }

    public void GenerateCurrentBubbles()
    {
      foreach (var visitor in m_currentCakeUsers)
      {
        if (m_profile.Visitors.All.IndexOf(visitor) == 0)
          continue;

        ActionUtility.SafeInvoke(OnGenerateCurrentBubble, visitor);
      }
    }


    public void Reset()
    {
      m_isAvailable = true;
    }


    public void Click(Visitor visitor)
    {
      // OnCake fires before the removal, so handlers still see the visitor in CurrentCakeVisitors;
      // removing a visitor that is not in the list does nothing.
      ActionUtility.SafeInvoke(OnCake, this);
      m_currentCakeUsers.Remove(visitor);
      Reset();
    }

    public void SetAvailable()
    {
      m_isAvailable = true;
    }
  }
}
