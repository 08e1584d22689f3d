/*
 * Tracks bonus counts per BonusType and relays every count change to one event on the collection.
 * Each Bonus reports the difference between its old and new count. Bonuses subscribes to the
 * bonuses it creates and, through InternalInitialize, to those already in All, then republishes
 * the type and the difference. InternalInitialize must run before AddBonus, because AddBonus reads
 * the profile it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using FullSerializer;
using UserData.Progress;
using UserData.Settings;

namespace GameData.Progress
{
    public class Bonus
    {
        private int m_count = 0;

        public BonusType Type { get; set; }
        public bool Avaliable { get; set; }

        [fsProperty]
        public int Count
        {
            get { return m_count; }
            set
            {
                if (m_count == value)
                    return;
                // The event fires before the new value is stored and carries the delta, so going
                // from 3 to 5 reports +2; setting the same value reports nothing.
                ActionUtility.SafeInvoke(OnBonusCountChanged, this, value - m_count);
                m_count = value;
            }
        }

        internal event Action<Bonus, int> OnBonusCountChanged;
    }

        public class Bonuses
    {
        private Profile m_profile = null;

        public List<Bonus> All { get; set; }
        public Bonus this[BonusType type]
        {
            get
            {
                Bonus bonus = All.Find(c => c.Type == type);
                if (bonus == null)
                {
                    // A missing type is created with Count 0, which raises no event because 0
                    // equals the starting value.
                    bonus = new Bonus { Count = 0, Type = type };
                    All.Add(bonus);
                    bonus.OnBonusCountChanged += OnBonusCountChangedHandler;
                }

                return bonus;
            }
        }

        public event Action<BonusType, int> OnBonusCountChanged; //BonusType - type Of Changed Bonus  

        public Bonuses()
        {
            All = new List<Bonus>();
        }

        internal void InternalInitialize(Profile profile)
        {
            m_profile = profile;
            All.ForEach(c => c.OnBonusCountChanged += OnBonusCountChangedHandler);
        }

        public void AddBonus(BonusType bonusType, int count)
        {
            // First throws InvalidOperationException when no bonus of this type is in All; unlike
            // the indexer, it does not create one.
            Bonus bonus = All.First(a => a.Type == bonusType);
            bonus.Count += count;
            if (!bonus.Avaliable)
            {
                m_profile.SetBonusesAvaliable(bonus.Type);
            }
        }

        private void OnBonusCountChangedHandler(Bonus bonus, int amount)
        {
            ActionUtility.SafeInvoke(OnBonusCountChanged, bonus.Type, amount);
        }
    }
}
