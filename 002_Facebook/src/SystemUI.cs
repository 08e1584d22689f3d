/*
 * Hosts a list of popups and shows one at a time. Show<T> requires exactly one popup of type T and
 * no active popup, then activates it and starts it with a callback. When the popup finishes
 * hiding, the callback receives Result, the popup is deactivated, and OnDone destroys the whole
 * SystemUI object, so each instance serves a single popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using UnityEngine;

public class SystemUI : Bundle
{
    public class Popup : Interface.Part
    {
        public Action OnDone;

        public bool Result { get; protected set; }

        private Action<bool> m_calback = null;

        public void Show(Action<bool> calback)
        {
            this.OnHideFinish += HideFinish;

            this.m_calback = calback;
            this.Result = false;

            this.Show();
            MainManager.Inst.EnableEventSystemForSystemUI();
        }

        /// <summary>
        /// Runs when hiding ends: the callback first, then deactivation and OnDone, and the event
        /// system is switched off last.
        /// </summary>
        private void HideFinish()
        {
            ActionUtility.SafeInvoke(this.m_calback, this.Result);
            this.gameObject.SetActive(false);
            ActionUtility.SafeInvoke(this.OnDone);

            MainManager.Inst.DisableEventSystemAfterSystemUI();
        }

        public virtual void HideOk()
        {
            MusicManager.Inst.ButtonClick();
            // Result is set before Hide so that HideFinish passes true to the callback.
            this.Result = true;
            this.Hide();
        }

        public virtual void HideCancel()
        {
            MusicManager.Inst.ButtonClick();
            this.Result = false;
            this.Hide();
        }
    }

    [SerializeField]
    private List<Popup> m_popups = new List<Popup>();

    public T Show<T>(Action<bool> calback = null)
        where T : Popup
    {
        if (this.m_popups.OfType<T>().Count() != 1)
            throw new Exception("Cant show " + typeof(T).Name + ". Count problem.");

        if (this.m_popups.Any(c => c.gameObject.activeSelf == true))
            throw new Exception("Cant show " + typeof(T).Name + ". Something already showed.");

        var popup = (T)this.m_popups.First(c => c is T);
        popup.gameObject.SetActive(true);
        popup.Show(calback);

        popup.OnDone += () =>
        {
            Destroy(this.gameObject);
        };

        return popup;
    }
}
