/*
 * Records ad view times in local time so callers can ask how many views happened today, whether
 * the random-box video was watched today, and when the visitor video was last shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using Core;
using Core.Utility;
using UnityEngine;
using FullSerializer;

namespace UserData.Progress
{
    public class AdViewsData
    {
        [fsProperty]
        private List<DateTime> m_lastViews = null;
        [fsProperty]
        private DateTime m_lastRandomBoxViewDate = DateTime.MinValue;
        public DateTime LastVisitorVideoTime { get; private set; }

        public void InternalInitialize()
        {
            // A loaded instance with no visitor video time gets the current time instead of
            // MinValue.
            if(LastVisitorVideoTime == DateTime.MinValue)
            {
                LastVisitorVideoTime = DateTime.Now;
            }
        }

        public AdViewsData() :base()
        {
            m_lastViews = new List<DateTime>();
            LastVisitorVideoTime = DateTime.Now;
        }

        public void NewView()
        {
            // Keeps only the ten most recent timestamps by dropping the oldest, so ViewsToday
            // never exceeds 10.
            if (m_lastViews.Count >= 10) m_lastViews.RemoveAt(0);
            m_lastViews.Add(DateTime.Now);
        }

        public void NewRandomboxView()
        {
            m_lastRandomBoxViewDate = DateTime.Now;
        }

        public void NewVisitorView()
        {
            LastVisitorVideoTime = DateTime.Now;
        }

        public int ViewsToday()
        {
            return m_lastViews.Count(a => a.Date == DateTime.Now.Date);
        }

        public bool RandomboxViewToday()
        {
            return m_lastRandomBoxViewDate.Date == DateTime.Now.Date;
        }
    }
}
