/*
 * Drives a window for sending lives, moves, eggs or life requests to friends, built from two
 * InviteWindowTab instances. One tab lists network friends who also appear in the profile's friend
 * list. The other hands off to the social manager's invite call. Show wires the tab events once,
 * and Init sets the title and picks which tabs appear. Tab select and close events come back into
 * OnSelectTabHandler and OnCloseTabHandler, which swap the visible content and track the tab that
 * receives search text. The ask and invite buttons end in OnAskButtonClickHandler, which sends one
 * item request for all chosen user ids and hides the window.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InviteWindow : Interface.Part
{
    [SerializeField] private InviteWindowTab m_allFriendsTab;
    [SerializeField] private InviteWindowTab m_gameFriendsTab;
    [SerializeField] private Text m_titleField;
    [SerializeField] private GameObject m_inputFriendlabel;
    [SerializeField] private InputField m_inputField;

    [SerializeField] private Color m_tabFontColor = Color.white;
    [SerializeField] private Color m_selectTabFontColor = Color.white;
    [SerializeField] private Sprite m_tabSprite;
    [SerializeField] private Sprite m_selectTabSprite;

    [SerializeField] private GameObject m_inviteGiftText;

    /// <summary>
    /// Tab that receives filter text in TextChanged; it is set only by OnSelectTabHandler and
    /// OnCloseTabHandler, so it is null until a tab has been selected.
    /// </summary>
    private InviteWindowTab m_activeTab;
    private bool m_inited = false;

    private SocialItemType m_itemType;
    private bool m_onlyInviteFriends;

    /// <summary>
    /// Last search text as typed, not lower-cased; handed to ShowContent when the game-friends tab
    /// is shown again.
    /// </summary>
    private string m_fieldValue = string.Empty;

    public override void Show()
    {
        base.Show();

        // Subscriptions happen once per instance; without the flag each Show would add another
        // handler, and one button click would send the items several times.
        if (m_inited == false)
        {
            // ClearSelected also creates the selection list that the game-friends tab's InnerInit
            // reads, so it must run before that tab's Init.
            m_gameFriendsTab.ClearSelected();
            m_allFriendsTab.ShowLoadingText();
            m_gameFriendsTab.OnSelectTab += OnSelectTabHandler;
            m_allFriendsTab.OnSelectTab += OnSelectTabHandler;
            m_gameFriendsTab.OnAskButtonClick += OnAskButtonClickHandler;
            // The all-friends tab's button goes through the invite handler, which delegates to the
            // ask handler and then hides.
            m_allFriendsTab.OnAskButtonClick += OnInviteButtonClickHandler;
            m_allFriendsTab.OnCloseTab += OnCloseTabHandler;

            m_inited = true;
        }

        // Every Show starts a per-frame poll that hides the input hint label once the search field
        // gains focus.
        StartCoroutine(WaitInputFocusCoroutine());
    }

    /// <summary>
    /// Sets the title for the item type and fills the game-friends tab, then picks one of three
    /// layouts: only game friends, only invites, or both with the game-friends tab selected first.
    /// With both tabs visible, neither tab hides its header, and both use the same single-selection
    /// flag.
    /// </summary>
    public void Init(SocialItemType itemType, bool onlyGameFriends = false, bool onlyInviteFriends = false, bool onlyOneUserSelection = false)
    {
        m_itemType = itemType;
        m_onlyInviteFriends = onlyInviteFriends;
        // Item types without a case here keep whatever title and gift-text state an earlier Init
        // left.
        switch (m_itemType)
        {
            case SocialItemType.LifeRequest:
                m_titleField.text = LocalizationManager.Instance.GetString("life_request");
                m_inviteGiftText.SetActive(false);
                break;
            case SocialItemType.Life:
                m_titleField.text = LocalizationManager.Instance.GetString("send_lives");
                m_inviteGiftText.SetActive(false);
                break;
            case SocialItemType.AddMoves:
                m_titleField.text = LocalizationManager.Instance.GetString("send_moves");
                m_inviteGiftText.SetActive(false);
                break;
            case SocialItemType.Egg:
                m_titleField.text = LocalizationManager.Instance.GetString("send_egg");
                m_inviteGiftText.SetActive(false);
                break;
        }

        // Game friends are the network friends whose Id matches the NetworkId of some profile
        // friend. For example, network ids A, B and C with profile ids C and B give the list B, C,
        // in network order.
        m_gameFriendsTab.Init(m_itemType, MainManager.Inst.SocialManager.Network.Friends.Where(c => ProfileWrapper.Inst.Friends.All.Find(c2 => c2.NetworkId == c.Id) != null).ToList());

        if (onlyGameFriends)
        {
            m_allFriendsTab.gameObject.SetActive(false);
            // ClickTab raises OnSelectTab, so this reaches OnSelectTabHandler only if Show has
            // already subscribed it.
            m_gameFriendsTab.ClickTab();
            m_gameFriendsTab.AdditInit(true, onlyOneUserSelection);
        }
        else if (onlyInviteFriends)
        {
            m_gameFriendsTab.gameObject.SetActive(false);
            m_allFriendsTab.ClickTab();
            m_allFriendsTab.AdditInit(true, onlyOneUserSelection);
        }
        else
        {
            m_gameFriendsTab.gameObject.SetActive(true);
            m_allFriendsTab.gameObject.SetActive(true);
            m_gameFriendsTab.ClickTab();
            m_gameFriendsTab.AdditInit(false, onlyOneUserSelection);
            m_allFriendsTab.AdditInit(false, onlyOneUserSelection);
        }
    }

    /// <summary>
    /// Checks focus once per frame and stops after the first focused frame; nothing here shows the
    /// label again.
    /// </summary>
    private IEnumerator WaitInputFocusCoroutine()
    {
        while (true)
        {
            if (m_inputField.isFocused)
            {
                m_inputFriendlabel.SetActive(false);
                break;
            }

            yield return null;
        }
    }

    private void OnSelectTabHandler(InviteWindowTab tab)
    {
        m_activeTab = tab;

        // Each branch dims the other tab before activating the chosen one. Choosing the
        // all-friends tab starts the external invite flow instead of showing a local list.
        if (m_gameFriendsTab == tab)
        {
            m_allFriendsTab.HideContent(m_tabFontColor, m_tabSprite);
            m_gameFriendsTab.ShowContent(m_fieldValue, m_selectTabFontColor, m_selectTabSprite);
        }

        if (m_allFriendsTab == tab)
        {
            m_gameFriendsTab.HideContent(m_tabFontColor, m_tabSprite);
            m_allFriendsTab.ShowFacebookContent(m_titleField.text, "...", m_onlyInviteFriends);
        }
    }

    /// <summary>
    /// Stores the raw text but filters with a lower-case copy, because the tab matches it against
    /// lower-cased full names.
    /// </summary>
    public void TextChanged(string fieldValue)
    {
        m_fieldValue = fieldValue;
        // Relies on a tab having been selected already; before that, m_activeTab is null.
        m_activeTab.TextChanged(fieldValue.ToLower());
    }

    private void OnInviteButtonClickHandler(System.Collections.Generic.List<User> users)
    {
        OnAskButtonClickHandler(users.ToList());
        Hide();
    }

    private void OnAskButtonClickHandler(System.Collections.Generic.List<User> users)
    {
        // Selected users become ids. An empty selection sends nothing, but the window still hides.
        string[] result = users.Select(a => a.Id).ToArray();

        if (result.Length > 0)
        {
            // Each item type maps to a fixed message string; types without a case send nothing.
            switch (m_itemType)
            {
                case SocialItemType.AddMoves:
                    MainManager.Inst.SocialManager.SendItem(m_itemType, "Gift", string.Empty, result);
                    break;
                case SocialItemType.Egg:
                    MainManager.Inst.SocialManager.SendItem(m_itemType, "Surprize", string.Empty, result);
                    break;
                case SocialItemType.Life:
                    MainManager.Inst.SocialManager.SendItem(m_itemType, "Surprize", string.Empty, result);
                    break;
                case SocialItemType.LifeRequest:
                    MainManager.Inst.SocialManager.SendItem(m_itemType, "Help me", string.Empty, result);
                    break;
                case SocialItemType.Thanks:
                    MainManager.Inst.SocialManager.SendItem(m_itemType, "Thank you", string.Empty, result);
                    break;
            }
        }

        Hide();
    }

    /// <summary>
    /// The all-friends tab raises this about 0.1 seconds after starting its invite call, so control
    /// returns to this window soon after the launch.
    /// </summary>
    private void OnCloseTabHandler(InviteWindowTab tab)
    {
        if (m_allFriendsTab == tab)
        {
            m_allFriendsTab.HideContent(m_tabFontColor, m_tabSprite);

            // If the game-friends tab is available, the window falls back to it; otherwise nothing
            // is left to show and the window closes at once.
            if (m_gameFriendsTab.isActiveAndEnabled == true)
            {
                m_gameFriendsTab.ShowContent(m_fieldValue, m_selectTabFontColor, m_selectTabSprite);
                m_activeTab = m_gameFriendsTab;
            }
            else
            {
                // StopAllCoroutines here also stops the focus poll started in Show.
                if (IsShowProcess == true)
                {
                    // Нужно корректно закрывать процесс отображения
                    IsShowProcess = false;

                    MainManager.Inst.EnableEventSystem();
                    StopAllCoroutines();
                }

                HideWithoutCurves();
            }
        }

        // A close from the game-friends tab switches to the all-friends tab, which starts the
        // invite flow again; this call leaves out the invite-only flag, so the default false
        // applies.
        if (m_gameFriendsTab == tab)
        {
            m_gameFriendsTab.HideContent(m_tabFontColor, m_tabSprite);
            m_allFriendsTab.ShowFacebookContent(m_titleField.text, "...");
            m_activeTab = m_allFriendsTab;
        }
    }
}
