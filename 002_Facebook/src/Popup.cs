/*
 * Base class for popups. Show registers the popup with the PopupManager. Each Hide variant records
 * a result and fires OnHide with that result. Soft popups fire it after the hide finishes, and the
 * others fire it before Hide starts.
 */
using System;
using UnityEngine;
using Core.Utility;

public class Popup : Interface.Part
{
    private PopupResult m_result = PopupResult.None;

    public event Action<Popup,PopupResult> OnHide;

    public override void Show()
    {
        base.Show();
        PopupManager.Inst.AddNewPopup(this);
    }

    public virtual void HideNone()
    {
        // Unlike HideOk and HideCancel, closing with None plays no click sound.
        m_result = PopupResult.None;
        if (Soft)
        {
            OnHideFinish += CallEvent;
        }
        else
        {
            CallEvent();
        }
        Hide();
    }

    public virtual void HideOk()
    {
        MusicManager.Inst.ButtonClick();
        m_result = PopupResult.Ok;
        if (Soft)
        {
            OnHideFinish += CallEvent;
        }
        else
        {
            CallEvent();
        }
        Hide();
    }
    public virtual void HideCancel()
    {
        MusicManager.Inst.ButtonClick();
        m_result = PopupResult.Cancel;
        if (Soft)
        {
            OnHideFinish += CallEvent;
        }
        else
        {
            CallEvent();
        }
        Hide();
    }

    private void CallEvent()
    {
        // Unsubscribes itself first, so each hide raises OnHide once.
        OnHideFinish -= CallEvent;
        ActionUtility.SafeInvoke(OnHide,this,m_result);
    }
}
