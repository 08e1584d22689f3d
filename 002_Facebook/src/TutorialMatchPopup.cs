/*
 * Lays out a match tutorial for the screen's current aspect. Update recomputes the orientation
 * every frame, and the setter reapplies a layout only when it changes. Landscape shifts the window
 * 200 units left, shows the girl art, places the speech bubble at (141, 0) at normal scale, and
 * shows its top and middle lines. Portrait centres the window, hides the girl, moves the bubble to
 * (932, -420) at 1.2 scale, and hides those lines.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.Utility;

public class TutorialMatchPopup : TutorialPopup
{
    /// <summary>
    /// Starts at the enum default, which is neither Portrait nor Landscape, so the first Update
    /// applies a layout.
    /// </summary>
    private ScreenOrientation curOrientation;

    private Board m_board;

    private Coroutine m_coroutine;

    private GameObject m_currentWindow;

    private List<Index2D> m_matchCell = new List<Index2D>();


    private ScreenOrientation SetOrientation
    {
        set
        {
            if (value == curOrientation)
                return;
            curOrientation = value;
            switch (curOrientation)
            {
                case UnityEngine.ScreenOrientation.Landscape:
                    OnLanscape();
                    break;

                case UnityEngine.ScreenOrientation.Portrait:
                    OnPortrait();
                    break;
            }
        }
    }

    private void CheckOrientation()
    {
        // Only a strictly taller screen is portrait. Equal width and height use the landscape
        // layout.
        SetOrientation = (Screen.width < Screen.height) ? UnityEngine.ScreenOrientation.Portrait : UnityEngine.ScreenOrientation.Landscape;
    }

    private void Update()
    {
        CheckOrientation();
    }

    private void OnLanscape()
    {
        // Looked up by path on each switch. A renamed child makes Find return null, and the
        // .gameObject access throws.
        GameObject secondwindow = transform.FindChild("window_1_2/window").gameObject;
        secondwindow.GetComponent<RectTransform>().anchoredPosition = new Vector3(-200, 0);
        GameObject girlBG = secondwindow.transform.FindChild("girl").gameObject;
        girlBG.SetActive(true);

        GameObject textwindow = transform.FindChild("buble_place").gameObject;
        textwindow.GetComponent<RectTransform>().anchoredPosition = new Vector3(141, 0);
        textwindow.GetComponent<RectTransform>().localScale = new Vector3(1, 1);
        GameObject topLine = textwindow.transform.FindChild("top").gameObject;
        topLine.SetActive(true);
        GameObject midLine = textwindow.transform.FindChild("midle").gameObject;
        midLine.SetActive(true);
    }

    private void OnPortrait()
    {
        GameObject secondwindow = transform.FindChild("window_1_2/window").gameObject;
        secondwindow.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0);
        GameObject girlBG = secondwindow.transform.FindChild("girl").gameObject;
        girlBG.SetActive(false);

        GameObject textwindow = transform.FindChild("buble_place").gameObject;
        textwindow.GetComponent<RectTransform>().anchoredPosition = new Vector3(932, -420);
        textwindow.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f);
        GameObject topLine = textwindow.transform.FindChild("top").gameObject;
        topLine.SetActive(false);
        GameObject midLine = textwindow.transform.FindChild("midle").gameObject;
        midLine.SetActive(false);
    }

    public void NextStepSecondWindow()
    {
    }

    /// <summary>
    /// Delegates to the base tutorial's skip handling.
    /// </summary>
    public void SkipTutor()
    {
        SkipButtonClick();
    }
}
