/*
 * Runs a star-rating prompt. Show clears the stars, disables Rate until a star is picked, and
 * reveals Later and Never only after a delay. Rate routes by stars: four or more open the store
 * page, one to three open a feedback popup whose Ok result launches a mail draft. Each exit path
 * sets profile flags and sends a rate-us analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class RateUsPopup : Popup
{
    /// <summary>
    /// Set only by StarClick and read by Rate. It is not cleared on Show.
    /// </summary>
    private int m_starsCount;

    [SerializeField] private List<GameObject> m_stars;
    [SerializeField] private Button m_rateButton;
    [SerializeField] private GameObject m_laterButton;
    [SerializeField] private GameObject m_neverButton;
    [SerializeField] private int m_enotherButtonsShowSeconds = 2;
    private string m_storeURL = string.Empty;
    [SerializeField] private string m_subjectId = "supp_subject";
    [SerializeField] private string m_bodyId = "supp_body";

    public override void Show()
    {
        base.Show();

        // Android market URI built from the app's bundle identifier.
        m_storeURL = "market://details?id=" + Application.bundleIdentifier;
        
        foreach (var item in m_stars)
        {
            item.SetActive(false);
        }

        m_rateButton.interactable = false;
        // The coroutine only shows the buttons hidden on the next two lines, so they stay hidden
        // for m_enotherButtonsShowSeconds.
        StartCoroutine(ShowEnotherButtonsCoroutine());
        m_laterButton.SetActive(false);
        m_neverButton.SetActive(false);
    }

    private IEnumerator ShowEnotherButtonsCoroutine()
    {
        yield return new WaitForSeconds(m_enotherButtonsShowSeconds);

        m_laterButton.SetActive(true);
        m_neverButton.SetActive(true);

        yield break;
    }

    /// <summary>
    /// Lights the first count stars and turns the rest off. For example, count 3 with five stars
    /// turns on indices 0 to 2 and turns off 3 and 4. This also enables the Rate button.
    /// </summary>
    public void StarClick(int count)
    {
        m_starsCount = count;
        m_rateButton.interactable = true;

        for (var i = 0; i < m_stars.Count; i++)
        {
            if (i < count)
            {
                m_stars[i].SetActive(true);
            }
            else
            {
                m_stars[i].SetActive(false);
            }
        }
    }

    public void Later()
    {
        ProfileWrapper.Inst.Popups.IsRateLater = true;
        // Resets WinCounter to 0 along with setting the later flag.
        ProfileWrapper.Inst.Popups.WinCounter = 0;
        HideNone();

        Interface.Inst.GenerateRateUsEvent("Later", 0);
    }

    public void Rate()
    {
        HideOk();

        // With 0 stars neither branch runs, and only the analytics event is sent.
        if (m_starsCount >= 4)
        {
            Application.OpenURL(m_storeURL);
            ProfileWrapper.Inst.Popups.IsRated = true;
        }
        else if (m_starsCount > 0)
        {
            var popup = PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.SendFeedbackPopup, null);
            popup.OnHide += OnHideHandler;
            ProfileWrapper.Inst.Popups.IsCanselRate = true;
        }

        Interface.Inst.GenerateRateUsEvent("Rate", m_starsCount);
    }

    private void OnHideHandler(Popup popup, PopupResult result)
    {
        // Unsubscribes right away, so each feedback popup triggers at most one mail draft.
        popup.OnHide -= OnHideHandler;

        if (result == PopupResult.Ok)
        {
            string email = "support@mail.example";
            string subject = Format(LocalizationManager.Instance.GetString(m_subjectId));
            string body = Format(LocalizationManager.Instance.GetString(m_bodyId));

            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }
    }

    /// <summary>
    /// EscapeURL encodes spaces as '+', which mailto readers do not treat as spaces, so they are
    /// rewritten to %20. For example, "Hi there" becomes "Hi+there" and then "Hi%20there". A
    /// literal '+' in the text was already encoded as %2B, so it is not affected.
    /// </summary>
    private string Format(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void Never()
    {
        ProfileWrapper.Inst.Popups.IsCanselRate = true;
        HideNone();

        Interface.Inst.GenerateRateUsEvent("Never", 0);
    }

    public override void HideCancel()
    {
        base.HideCancel();

        Interface.Inst.GenerateRateUsEvent("Cancel", 0);
    }
}
