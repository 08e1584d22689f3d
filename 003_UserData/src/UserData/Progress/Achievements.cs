/*
 * Tracks per-player achievement progress against the achievement list in balance settings.
 * AchievementsData owns one AchievementData per configured AchievementSettings entry, either built
 * by Clear or kept from serialized data. InternalInitialize must run before Clear, because Clear
 * reads the stored Balance. Callers report progress by AchievementType through Increment or
 * SetProgress. These update each matching achievement that is not yet complete and raise the
 * matching event, while AchievementData sets Complete once, when Progress first reaches Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UserData.Progress;
using UserData.Settings;
using Core;
using Core.Serialization;
using Core.Utility;
using FullSerializer;

namespace UserData.Progress
{
    public class AchievementsData
    {
        public bool IsAuthenticated { get; set; }
        /// <summary>
        /// Marked for FullSerializer so the achievement list is saved; m_balance below is not
        /// marked and has to be supplied again through InternalInitialize.
        /// </summary>
        [fsProperty]
        private List<AchievementData> m_achievs = new List<AchievementData>();
        Balance m_balance;

        public event Action<string> OnGotAchievement;
        public event Action<string, int> OnIncrementAchievement;

        /// <summary>
        /// Returns the first achievement whose Key matches, or null when none does.
        /// </summary>
        public AchievementData this[string key]
        {
            get
            {
                return m_achievs.FirstOrDefault(a => a.Key == key); 
            }
        }

        public AchievementsData()
        {
        }

        /// <summary>
        /// A nonempty list that was already loaded is kept as is; a fresh list is built from
        /// settings only when it is null or empty.
        /// </summary>
        public void InternalInitialize(Balance balance)
        {
            m_balance = balance;
            if(m_achievs == null || m_achievs.Count == 0)
            {
                Clear();
            }
        }

        public void Clear()
        {
            m_achievs = new List<AchievementData>();
            var achievsSettings = m_balance.Settings.General.AchievementsSettings.Achievments;
            foreach (var achievSettings in achievsSettings)
            {
                m_achievs.Add(new AchievementData(achievSettings));
            }
        }

        /// <summary>
        /// Adds delta to each incomplete achievement of the type and raises OnIncrementAchievement
        /// with its key and new progress, including on the call that completes it. OnGotAchievement
        /// is not raised here, and completed achievements are skipped with no event.
        /// </summary>
        public void Increment(AchievementType type, int delta = 1)
        {
            var incrAchievs = m_achievs.Where(a => a.AchievementType == type);
            foreach (var achiv in incrAchievs)
            {
                if (!achiv.Complete)
                {
                    achiv.Increment(delta);
                    ActionUtility.SafeInvoke(OnIncrementAchievement, achiv.Key, achiv.Progress);
                }
            }
        }

        /// <summary>
        /// Overwrites progress rather than adding to it. OnGotAchievement fires only for
        /// achievements that this call completes: with Count 5, a progress of 5 fires once, and
        /// later calls skip that achievement.
        /// </summary>
        public void SetProgress(AchievementType type, int progress)
        {
            var incrAchievs = m_achievs.Where(a => a.AchievementType == type);
            foreach (var achiv in incrAchievs)
            {
                if (!achiv.Complete)
                {
                    if(achiv.SetProgress(progress))
                    {
                        ActionUtility.SafeInvoke(OnGotAchievement, achiv.Key);
                    }
                
                }
            }
        }
    }
}

namespace UserData.Progress
{
    public class AchievementData
    {
        public AchievementType AchievementType { get; private set; }
        public string Key { get; private set; }

        public int Progress { get; private set; }
        public int Count { get; private set; }

        public bool Complete { get; private set; }

        public AchievementData(AchievementSettings settings)
        {
            AchievementType = settings.AchievementType;
            Key = settings.Key;
            Progress = 0;
            Count = settings.Count;
        }

        /// <summary>
        /// With Count 3, Progress 2 and delta 1, Progress becomes 3 and the call sets Complete and
        /// returns true; any later call still adds to Progress but returns false.
        /// </summary>
        public bool Increment(int delta)
        {
            Progress += delta;
            if(Progress >= Count && !Complete)
            {
                Complete = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same completion rule as Increment, but a smaller value can lower Progress; Complete is
        /// never cleared.
        /// </summary>
        public bool SetProgress(int progress)
        {
            Progress = progress;
            if(Progress >= Count && !Complete)
            {
                Complete = true;
                return true;
            }
            return false;
        }
    }
}
