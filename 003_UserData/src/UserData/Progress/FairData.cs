/*
 * Holds the player's state for a time-limited fair event configured in balance FairSettings.
 * StartAction copies the configured end date, bonus count and gift, and records the event's unique
 * name, so each named event starts at most once. CompleteFair ends the event early and opens the
 * prize, and PrizeReceived closes it. InternalInitialize must supply Balance and Profile before
 * StartAction or IsFairStartAllowed are used. Availability and countdown text come from comparing
 * the stored end date with local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using Core.Utility;
using UnityEngine;
using Core;
using GameData.Progress;
using GameData.Settings.Configs;
using UserData.Progress;
using UserData.Settings;
using FullSerializer;

namespace UserData.Progress
{
    public class FairData
    {
        /// <summary>
        /// True only while the configured event has not been started and its configured end date is
        /// still ahead.
        /// </summary>
        public bool IsFairStartAllowed { get { return !m_startedActions.Contains(m_balance.Settings.General.FairSettings.FairActionUniqueName) && DateTime.Now < m_balance.Settings.General.FairSettings.FairActionEndDate; } }
        [fsProperty]
        public bool IsPrizeAvailable { get; private set; }
        public bool IsFairAvailable { get { return DateTime.Now < m_endActionDateTime; } }

        public string CurrentActionUniqueName { get { return IsFairAvailable ? m_startedActions.Last() : ""; } }

        public string LastActionUniqueName { get { return m_startedActions.Count > 0 ? m_startedActions.Last() : ""; } }
        
        /// <summary>
        /// With less than one day left this returns hh:mm:ss, so 5 h 3 min 7 s gives "05:03:07".
        /// Otherwise it returns whole days rounded up: 2 days 3 h gives "3", and exactly 2 days
        /// gives "2". It is empty when the event is not running.
        /// </summary>
        public string TimerString {
            get
            {
                if (IsFairAvailable)
                {
                    var timeSpan = (m_endActionDateTime - DateTime.Now);
                    if (timeSpan.Days == 0)
                    {
                        var str = "";
                        var hours = timeSpan.Days * 24 + timeSpan.Hours;

                        str += (hours < 10 ? "0" : "") + hours;
                        str += ":";
                        str += (timeSpan.Minutes < 10 ? "0" : "") + timeSpan.Minutes;
                        str += ":";
                        str += (timeSpan.Seconds < 10 ? "0" : "") + timeSpan.Seconds;

                        return str;
                    }
                    else
                    {                        
                        if (timeSpan.Hours > 0 || timeSpan.Minutes > 0 || timeSpan.Seconds > 0 || timeSpan.Milliseconds > 0)
                        {
                            return (timeSpan.Days + 1).ToString();
                        }
                        else
                        {
                            return timeSpan.Days.ToString();
                        }
                    }
                }
                else
                    return "";
            }
        }

        [fsProperty]
        public int BonusCount { get; private set; }

        [fsProperty]
        public string RealGift { get; private set; }

        Balance m_balance = null;
        Profile m_profile = null;
        /// <summary>
        /// Serialized together with the started names, so a running event and the list of started
        /// events persist across saves.
        /// </summary>
        [fsProperty]
        private DateTime m_endActionDateTime = DateTime.MinValue;
        [fsProperty]
        private List<string> m_startedActions = null;

        public FairData() : base()
        {
            m_startedActions = new List<string>();
        }

        /// <summary>
        /// Has to be called before StartAction, which reads both references.
        /// </summary>
        public void InternalInitialize(Balance balance, Profile profile)
        {
            m_balance = balance;
            m_profile = profile;
        }

        /// <summary>
        /// Стартанули событие
        /// </summary>
        public void StartAction()
        {
            if(!m_startedActions.Contains(m_balance.Settings.General.FairSettings.FairActionUniqueName))
            {
                m_endActionDateTime = m_balance.Settings.General.FairSettings.FairActionEndDate;
                m_startedActions.Add(m_balance.Settings.General.FairSettings.FairActionUniqueName);
                m_profile.Levels.FairLevels.StartFairAction();
                BonusCount = m_balance.Settings.General.FairSettings.FairActionBonusCount;
                RealGift = m_balance.Settings.General.FairSettings.FairActionRealGift;
            }
        }
        
        /// <summary>
        /// Закрылось событие
        /// </summary>
        public void CompleteFair()
        {
            // MinValue makes IsFairAvailable false at once, which empties TimerString and
            // CurrentActionUniqueName.
            m_endActionDateTime = DateTime.MinValue;
            IsPrizeAvailable = true;
        }
        
        /// <summary>
        /// Опросили пользователя и дали приз
        /// </summary>
        public void PrizeReceived()
        {
            IsPrizeAvailable = false;
        }
    }
}
