/*
 * Shows a quit confirmation for one of two states, the cafe or a puzzle level, and rearranges its
 * panels whenever the screen's aspect flips. Update polls the screen size every frame. The
 * orientation setter applies a hard-coded landscape or portrait layout to both windows, but only
 * when the orientation actually changes. Show picks which window is visible and, for a level,
 * which localized warning it displays. Quit either shows an ad and exits the application or
 * interrupts the board and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

public class QuitGamePopup : Popup
{
    /// <summary>
    /// The last orientation a layout was applied for. It starts at the enum default, which is
    /// neither Portrait nor Landscape, so the first Update always applies one layout.
    /// </summary>
    private UnityEngine.ScreenOrientation curOrientation;
    [SerializeField] private GameObject m_cafeWindow;
    [SerializeField] private GameObject m_gameWindow;
    [SerializeField] private Text m_gameWindowText;

    /// <summary>
    /// Setter-only property that acts as a change detector. Assigning the same value again returns
    /// early, so the transforms are rewritten once per orientation switch rather than every frame.
    /// Values other than Landscape or Portrait are stored but apply no layout.
    /// </summary>
    private UnityEngine.ScreenOrientation SetOrientation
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

    /// <summary>
    /// Polls every frame, even while the popup is hidden, so the layout is already correct when the
    /// popup next opens.
    /// </summary>
    private void Update()
    {
        CheckOrientation();
    }

    /// <summary>
    /// Landscape layout: each panel is 1000x800 and the yes/no buttons sit side by side (425x145 at
    /// x -225 and 235, y 105). Both game_quit and cafe_quit get identical values, so whichever one
    /// Show activates already matches.
    /// </summary>
    private void OnLanscape()
    {
        // Children are looked up by name on every switch. If a child is renamed or missing, Find
        // returns null and the .gameObject access throws.
        GameObject quitpanelwin = transform.FindChild("game_quit").gameObject;
        quitpanelwin.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 800);

        GameObject yesButton = quitpanelwin.transform.FindChild("yes").gameObject;
        yesButton.GetComponent<RectTransform>().sizeDelta = new Vector2(425, 145);
        yesButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-225, 105);

        GameObject noButton = quitpanelwin.transform.FindChild("no").gameObject;
        noButton.GetComponent<RectTransform>().sizeDelta = new Vector2(425, 145);
        noButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(235, 105);

        GameObject exitbutton = transform.FindChild("button_exit").gameObject;
        exitbutton.GetComponent<RectTransform>().anchoredPosition = new Vector2(515, 365);

        GameObject stickerbg = quitpanelwin.transform.FindChild("window_view/sticker").gameObject;
        stickerbg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 73);
        stickerbg.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 400);

        GameObject CafeBGtext = transform.FindChild("cafe_quit").gameObject;

        CafeBGtext.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 800);

        GameObject yesButtonCafe = CafeBGtext.transform.FindChild("yes").gameObject;
        yesButtonCafe.GetComponent<RectTransform>().sizeDelta = new Vector2(425, 145);
        yesButtonCafe.GetComponent<RectTransform>().anchoredPosition = new Vector2(-225, 105);

        GameObject noButtonCafe = CafeBGtext.transform.FindChild("no").gameObject;
        noButtonCafe.GetComponent<RectTransform>().sizeDelta = new Vector2(425, 145);
        noButtonCafe.GetComponent<RectTransform>().anchoredPosition = new Vector2(235, 105);

        GameObject stickerbgg = CafeBGtext.transform.FindChild("window_view/sticker").gameObject;
        stickerbgg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 73);
        stickerbgg.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 400);
    }

    /// <summary>
    /// Portrait layout: each panel is taller (1100x1600) and the buttons are stacked at full width
    /// (850x160), with yes at y 400 above no at y 170. The sticker grows to 900x600 and the exit
    /// button moves to (555, 760).
    /// </summary>
    private void OnPortrait()
    {
        GameObject quitpanelwin = transform.FindChild("game_quit").gameObject;
        quitpanelwin.GetComponent<RectTransform>().sizeDelta = new Vector2(1100, 1600);

        GameObject yesButton = quitpanelwin.transform.FindChild("yes").gameObject;
        yesButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 400);
        yesButton.GetComponent<RectTransform>().sizeDelta = new Vector2(850, 160);

        GameObject noButton = quitpanelwin.transform.FindChild("no").gameObject;
        noButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 170);
        noButton.GetComponent<RectTransform>().sizeDelta = new Vector2(850, 160);

        GameObject stickerbg = quitpanelwin.transform.FindChild("window_view/sticker").gameObject;
        stickerbg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
        stickerbg.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 600);

        GameObject exitbutton = transform.FindChild("button_exit").gameObject;
        exitbutton.GetComponent<RectTransform>().anchoredPosition = new Vector2(555, 760);

        GameObject CafeBGtext = transform.FindChild("cafe_quit").gameObject;

        CafeBGtext.GetComponent<RectTransform>().sizeDelta = new Vector2(1100, 1600);

        GameObject yesButtonCafe = CafeBGtext.transform.FindChild("yes").gameObject;
        yesButtonCafe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 400);
        yesButtonCafe.GetComponent<RectTransform>().sizeDelta = new Vector2(850, 160);

        GameObject noButtonCafe = CafeBGtext.transform.FindChild("no").gameObject;
        noButtonCafe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 170);
        noButtonCafe.GetComponent<RectTransform>().sizeDelta = new Vector2(850, 160);

        GameObject stickerbgCafe = CafeBGtext.transform.FindChild("window_view/sticker").gameObject;
        stickerbgCafe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
        stickerbgCafe.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 600);
    }

    private void CheckOrientation()
    {
        // Only a strictly taller screen counts as portrait, so a square screen, for example
        // 1080x1080, gets the landscape layout.
        SetOrientation = (Screen.width < Screen.height) ? UnityEngine.ScreenOrientation.Portrait : UnityEngine.ScreenOrientation.Landscape;
    }

    /// <summary>
    /// Only the Cafe and Chuzzles states change anything. In any other state both windows keep
    /// their previous active flags and the text is left as it was.
    /// </summary>
    public override void Show()
    {
        base.Show();

        if (GameManager.Inst.State == GameState.Cafe)
        {
            m_gameWindow.SetActive(false);
            m_cafeWindow.SetActive(true);
        }
        else if (GameManager.Inst.State == GameState.Chuzzles)
        {
            m_cafeWindow.SetActive(false);
            m_gameWindow.SetActive(true);

            // A fair level always uses its own text and skips the turn comparison below.
            if (GameManager.Inst.Board.Data.Level.Config is FairLevelConfig)
            {
                m_gameWindowText.text = LocalizationManager.Instance.GetString("going_to_exit_fair");
            }
            else
            {
                var levelNum = GameManager.Inst.Board.Data.Level.MasterLevel;
                // The level's MasterLevel value indexes the config's MLevels to find that level's
                // turn count.
                MasterLevel masterLevelData = GameManager.Inst.Board.Data.Level.Config.MLevels[levelNum];

                // The "inv" text is chosen in invulnerability mode or when no turns have been
                // spent. For example, with Turns 20, a TurnBalance of 20 picks "going_to_exit_inv"
                // and 19 picks "going_to_exit".
                if (ProfileWrapper.Inst.Lives.IsInvulnerabilityMode || GameManager.Inst.Board.Data.TurnBalance >= masterLevelData.Turns)
                {
                    m_gameWindowText.text = LocalizationManager.Instance.GetString("going_to_exit_inv");
                }
                else
                {
                    m_gameWindowText.text = LocalizationManager.Instance.GetString("going_to_exit");
                }
            }
        }
    }

    /// <summary>
    /// Clears the level text so an old message cannot show before the next Show sets a new one.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        m_gameWindowText.text = string.Empty;
    }

    /// <summary>
    /// In any state other than Cafe or Chuzzles this does nothing, and the popup stays open.
    /// </summary>
    public void Quit()
    {
        if (GameManager.Inst.State == GameState.Cafe)
        {
            // The ad call comes first, then the application exits.
            AdWrapper.ShowSimpleAdNoPayer();
            Application.Quit();
        }
        else if (GameManager.Inst.State == GameState.Chuzzles)
        {
            // Logs an analytics action, forces the board to interrupt the running level, then
            // closes the popup with an Ok result.
            Interface.Inst.GenerateActionEvent("Quit", "Click", "Button", "SettingsWindow");
            GameManager.Inst.Board.ForceInterrupt();
            HideOk();
        }
    }
}
