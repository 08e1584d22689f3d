using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows the popups named by the guids of the balance's PopupSettings. Each guid gets one instance,
/// created from its bundle on first use and reused afterwards.
/// </summary>
public class PopupManager : SingleBehaviour<PopupManager>
{
    private Dictionary<string, Popup> m_popups = new Dictionary<string, Popup>();

    public IDictionary<string, Popup> AllPopups
    {
        get { return m_popups; }
    }

    public bool IsShowingPopup
    {
        get { return m_popups.Values.Any(a => a != null && a.IsShown); }
    }

    /// <summary>
    /// onHide gets the result of this showing only, then it is removed.
    /// </summary>
    public Popup ShowPopup(string guid, Action<Popup, PopupResult> onHide = null)
    {
        Popup popup = GetOrCreate(guid);
        if (popup == null)
        {
            return null;
        }

        if (onHide != null)
        {
            Action<Popup, PopupResult> once = null;
            once = (sender, result) =>
            {
                sender.OnHide -= once;
                onHide(sender, result);
            };
            popup.OnHide += once;
        }

        popup.Show();
        return popup;
    }

    /// <summary>
    /// A TutorialType argument is handed to a tutorial popup before it shows; other arguments are
    /// ignored.
    /// </summary>
    public T ShowPopup<T>(string guid, object arg = null) where T : Popup
    {
        T popup = GetOrCreate(guid) as T;
        if (popup == null)
        {
            return null;
        }

        TutorialPopup tutorial = popup as TutorialPopup;
        if (tutorial != null && arg is TutorialType)
        {
            tutorial.SetType((TutorialType)arg);
        }

        popup.Show();
        return popup;
    }

    /// <summary>
    /// The instance of that guid, or null when it was never created or has been destroyed.
    /// </summary>
    public Popup GetPopup(string guid)
    {
        Popup popup;
        if (guid != null && m_popups.TryGetValue(guid, out popup) && popup != null)
        {
            return popup;
        }
        return null;
    }

    public bool IsPopupVisible(string guid)
    {
        Popup popup = GetPopup(guid);
        return popup != null && popup.IsShown;
    }

    /// <summary>
    /// Registers a popup shown by other means, keyed by its name, so IsShowingPopup and AllPopups
    /// see it too.
    /// </summary>
    public void AddNewPopup(Popup popup)
    {
        if (!m_popups.ContainsValue(popup))
        {
            m_popups[popup.name] = popup;
        }
    }

    private Popup GetOrCreate(string guid)
    {
        Popup popup = GetPopup(guid);
        if (popup != null)
        {
            return popup;
        }

        Popup bundle = string.IsNullOrEmpty(guid) ? null : DataManager.GetBundleByGuid<Popup>(guid);
        if (bundle == null)
        {
            Debug.LogError("Popup '" + guid + "' is not in the bundle list.");
            return null;
        }

        GameObject gameObject = (GameObject)Instantiate(bundle.gameObject);
        gameObject.transform.SetParent(transform, true);
        popup = gameObject.GetComponent<Popup>();
        m_popups[guid] = popup;
        return popup;
    }
}
