/*
 * Shows one tab of the invite window: a grid of user elements built from a user list, narrowed by
 * search text, with a selection set that the action button reports to listeners. InnerInit
 * rebuilds the visible list when the filter changes or a rebuild is forced. Selected users come
 * first, then the filtered rest, sampled at random when there are more than m_maxUsers. Element
 * objects are pooled by index, created from the prefab on demand and deactivated when unused.
 * Element clicks update m_selectedUsers and call InnerInit again, which also greys out the button
 * while nothing is selected. The tab does not switch tabs itself; it raises OnSelectTab,
 * OnCloseTab and OnAskButtonClick for its owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;

public class InviteWindowTab : MonoBehaviour
{
    [SerializeField] private GameObject m_title;
    [SerializeField] private Text m_titleField;
    [SerializeField] private Text m_buttonTextField;
    [SerializeField] private GameObject m_selectAllBlock;
    [SerializeField] private Toggle m_selectAllToggle;
    [SerializeField] private GameObject m_prefab;
    [SerializeField] private GameObject m_content;
    [SerializeField] private GameObject m_loadingText;
    [SerializeField] private Button m_button;
    [SerializeField] private Text m_filter;

    [SerializeField] private Vector3 m_elementScale = Vector3.one;
    [SerializeField] private Vector3 m_firstElementPos = Vector3.zero;
    [SerializeField] private Vector3 m_elementsDelta = Vector3.one;
    /// <summary>
    /// Upper bound on shown elements; longer candidate lists are cut down by random sampling in
    /// InnerInit.
    /// </summary>
    [SerializeField] private int m_maxUsers = 9;

    /// <summary>
    /// Element pool indexed like m_users; it only grows, and slots past m_users.Count are
    /// deactivated.
    /// </summary>
    private List<InviteWindowUserElement> m_userElements;
    private List<User> m_users;
    /// <summary>
    /// Full source list given to Init; m_users holds the subset currently displayed.
    /// </summary>
    private List<User> m_allUsers;
    /// <summary>
    /// Created by ClearSelected; InnerInit and the click handlers assume it exists.
    /// </summary>
    private List<User> m_selectedUsers;
    private bool m_onlyOneUserSelection;

    /// <summary>
    /// Filter used for the last rebuild; InnerInit compares against it to skip rebuilding when the
    /// text has not changed.
    /// </summary>
    private string m_filterString;
    public event Action<InviteWindowTab> OnSelectTab;
    public event Action<List<User>> OnAskButtonClick;
    public event Action<InviteWindowTab> OnCloseTab;

    private SocialItemType m_itemType;

    /// <summary>
    /// Both overloads store the list, clear the filter and force a rebuild. This one leaves the
    /// selection as it is, while the three-argument overload also selects everything or one random
    /// user.
    /// </summary>
    public void Init(SocialItemType itemType, List<User> users)
    {
        m_itemType = itemType;
        m_allUsers = users;
        m_filter.text = string.Empty;
        InnerInit(force: true);

        switch (m_itemType)
        {
            case SocialItemType.LifeRequest:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("ask");
                break;
            case SocialItemType.Life:
            case SocialItemType.AddMoves:
            case SocialItemType.Egg:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("send");
                break;
            case SocialItemType.Invite:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("invite");
                break;
        }
    }

    public void Init(SocialItemType itemType, List<User> users, bool onlyOneUserSelection)
    {
        m_itemType = itemType;
        m_allUsers = users;
        m_filter.text = string.Empty;
        InnerInit(force: true);

        if (onlyOneUserSelection == false)
        {
            // Setting false and then true forces a value change even when the toggle was already
            // on, so any handler bound to the toggle runs with true.
            m_selectAllToggle.isOn = false;
            m_selectAllToggle.isOn = true;
        }
        else if (m_userElements != null)
        {
            List<InviteWindowUserElement> elements = m_userElements.Where(a => a.gameObject.activeSelf).ToList();

            if (elements.Count > 0)
            {
                // In single-selection mode, one random visible element is preselected. Init with
                // true shows it ticked, and Click reports it so the user enters the selection
                // list.
                int index = UnityEngine.Random.Range(0, elements.Count);

                elements[index].Init(elements[index].User, true);
                elements[index].Click(true);

                InnerInit(force: false);
            }
        }

        switch (m_itemType)
        {
            case SocialItemType.LifeRequest:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("ask");
                break;
            case SocialItemType.Life:
            case SocialItemType.AddMoves:
            case SocialItemType.Egg:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("send");
                break;
            case SocialItemType.Invite:
                m_buttonTextField.text = LocalizationManager.Instance.GetString("invite");
                break;
        }
    }

    /// <summary>
    /// A null filterString means the current filter text is used; force rebuilds even when the text
    /// equals the last one. The button-state update at the end runs on every call, whether or not a
    /// rebuild happened.
    /// </summary>
    private void InnerInit(string filterString = null, bool force = false)
    {
        // Nothing to show until Init supplies users.
        if (m_allUsers == null)
        {
            return;
        }

        if (filterString == null)
        {
            filterString = m_filter.text;
        }

        if (m_filterString != filterString || force == true)
        {
            List<User> allUsers = new List<User>();

            // Selected users always lead the list. With no filter, the rest are matched out by Id.
            // With a filter, a user is kept when the lower-cased full name contains the filter as
            // given and that user object is not selected.
            if (filterString == string.Empty)
            {
                allUsers.AddRange(m_selectedUsers);
                allUsers.AddRange(m_allUsers.Where(a => m_selectedUsers.All(b => b.Id != a.Id)));
            }
            else
            {
                allUsers.AddRange(m_selectedUsers);
                allUsers.AddRange(m_allUsers.Where(a => (a.FullName.ToLower().Contains(filterString) && !m_selectedUsers.Contains(a))).ToList());
            }

            // Example: with m_maxUsers 9, 2 selected users and 18 other matches (20 in all),
            // m_users keeps the 2 selected users. It then draws random entries from the 20,
            // skipping ones already taken, until it holds 9, so 7 others appear.
            if (allUsers.Count > m_maxUsers)
            {
                m_users = new List<User>();
                m_users.AddRange(m_selectedUsers);

                while (m_users.Count < m_maxUsers)
                {
                    int index = UnityEngine.Random.Range(0, allUsers.Count);
                    if (m_users.Contains(allUsers[index]) == false)
                    {
                        m_users.Add(allUsers[index]);
                    }
                }
            }
            else
            {
                m_users = allUsers;
            }

            if (m_userElements == null)
            {
                m_userElements = new List<InviteWindowUserElement>();
            }

            int i = 0;
            for (i = 0; i < m_users.Count; i++)
            {
                if (i >= m_userElements.Count)
                {
                    var item = Instantiate(m_prefab);
                    item.SetActive(true);
                    item.transform.SetParent(m_content.transform);
                    item.transform.localScale = m_elementScale;
                    // Elements fill a three-column grid. For i = 4, the column is 4 % 3 = 1 and
                    // the row is (-4) / 3 = -1, so the element sits one delta right of and one
                    // delta below the first position. Reused slots keep the position given at
                    // creation for the same index.
                    item.transform.localPosition = m_firstElementPos + new Vector3(i % 3 * m_elementsDelta.x, -i / 3 * m_elementsDelta.y, 0);
                    var component = item.GetComponent<InviteWindowUserElement>();
                    component.Init(m_users[i], false);
                    m_userElements.Add(component);
                    component.OnClick += OnElementClickHandler;
                }
                else
                {
                    m_userElements[i].gameObject.SetActive(true);
                    // Reused slots are reinitialised with the user at that index and ticked when
                    // that user is selected; Init suppresses the click event while it sets the
                    // tick.
                    m_userElements[i].Init(m_users[i], m_selectedUsers.Contains(m_users[i]));
                }
            }

            for (; i < m_userElements.Count; i++)
            {
                m_userElements[i].gameObject.SetActive(false);
            }

            // The loading label goes away after the first rebuild.
            if (m_loadingText != null)
            {
                m_loadingText.SetActive(false);
            }

            m_filterString = filterString;
        }

        // With no selection, the button is disabled and tinted grey; otherwise it is enabled and
        // restored to white. Both paths expect a child named button_body that has an Image.
        if (m_selectedUsers.Count == 0)
        {
            m_button.enabled = false;
            m_button.transform.FindChild("button_body").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            m_button.enabled = true;
            m_button.transform.FindChild("button_body").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1);
        }
    }

    /// <summary>
    /// Keeps the same list object when one exists, instead of replacing it.
    /// </summary>
    public void ClearSelected()
    {
        if (m_selectedUsers == null)
        {
            m_selectedUsers = new List<User>();
        }
        else
        {
            m_selectedUsers.Clear();
        }
    }

    /// <summary>
    /// Sets the tab mode after Init. Single selection hides select-all and preselects one random
    /// visible user; otherwise select-all is forced on. The header is hidden when only game friends
    /// are shown.
    /// </summary>
    public void AdditInit(bool onlyGameFriends, bool onlyOneUserSelection)
    {
        m_selectAllBlock.SetActive(!onlyOneUserSelection);
        m_onlyOneUserSelection = onlyOneUserSelection;
        m_title.SetActive(!onlyGameFriends);

        if (onlyOneUserSelection == false)
        {
            m_selectAllToggle.isOn = false;
            m_selectAllToggle.isOn = true;
        }
        else if (m_userElements != null)
        {
            List<InviteWindowUserElement> elements = m_userElements.Where(a => a.gameObject.activeSelf).ToList();

            if (elements.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, elements.Count);

                elements[index].Init(elements[index].User, true);
                elements[index].Click(true);

                InnerInit(force: false);
            }
        }
    }

    /// <summary>
    /// The owner decides the visual switch; the tab only announces that it was chosen.
    /// </summary>
    public void ClickTab()
    {
        ActionUtility.SafeInvoke(OnSelectTab, this);
    }

    /// <summary>
    /// Activates the grid, refreshes it with the filter field's current text, and applies the
    /// selected-tab colour and sprite.
    /// </summary>
    public void ShowContent(string fieldValue, Color color, Sprite sprite)
    {
        m_content.SetActive(true);
        InnerInit();
        m_titleField.color = color;
        m_title.GetComponent<Image>().sprite = sprite;
    }

    /// <summary>
    /// Asks for at most one friend in single-selection mode and for no limit otherwise. It also
    /// schedules OnCloseTab 0.1 seconds later so the owner can move away from this tab.
    /// </summary>
    public void ShowFacebookContent(string title, string message, bool onlyInvite = false)
    {
        int count = m_onlyOneUserSelection == true ? 1 : int.MaxValue;

        StartCoroutine(DefferedCloseCoroutine());
        MainManager.Inst.SocialManager.InviteFriends(title, message, onlyInvite, count, null);
    }

    private IEnumerator DefferedCloseCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        ActionUtility.SafeInvoke(OnCloseTab, this);
    }

    public void HideContent(Color color, Sprite sprite)
    {
        m_content.SetActive(false);
        m_titleField.color = color;
        m_title.GetComponent<Image>().sprite = sprite;
    }

    public void TextChanged(string fieldValue)
    {
        InnerInit(fieldValue);
    }

    /// <summary>
    /// Selecting adds the user once in multi-selection mode. In single-selection mode, every
    /// previously selected element is unticked first, and the list then holds only the new user.
    /// </summary>
    private void OnElementClickHandler(User user, bool selected)
    {
        if (selected == true)
        {
            if (m_onlyOneUserSelection == false)
            {
                if (m_selectedUsers.Contains(user) == false)
                {
                    m_selectedUsers.Add(user);
                }
            }
            else
            {
                for (int i = m_selectedUsers.Count - 1; i >= 0; i--)
                {
                    // Uses First, so each selected user must have an element in the pool.
                    m_userElements.First(a => a.User == m_selectedUsers[i]).Select(false);
                }

                m_selectedUsers.Clear();
                m_selectedUsers.Add(user);
            }

            InnerInit();
        }
        else
        {
            // If a filter is active and the removed user fails it by first or last name, a forced
            // rebuild drops that user from view. Otherwise InnerInit rebuilds only if the filter
            // text changed, and just refreshes the button.
            m_selectedUsers.Remove(user);

            if (m_filter.text != string.Empty)
            {
                List<User> users = m_allUsers.Where(a => a.FirstName.ToLower().Contains(m_filter.text) || a.LastName.ToLower().Contains(m_filter.text)).ToList();

                if (users.Contains(user) == false)
                {
                    InnerInit(force: true);
                }
                else
                {
                    InnerInit();
                }
            }
            else
            {
                InnerInit();
            }
        }
    }

    /// <summary>
    /// Does nothing before the first rebuild has created elements. Selecting all copies the
    /// displayed users, not the full list, and ticks every active element; deselecting clears the
    /// list in place.
    /// </summary>
    public void SelectAll(bool selected)
    {
        if (m_userElements != null)
        {
            if (selected == true)
            {
                m_selectedUsers = new List<User>(m_users);
            }
            else
            {
                m_selectedUsers.Clear();
            }

            foreach (var element in m_userElements)
            {
                if (element.gameObject.activeSelf == true)
                {
                    element.Select(selected);
                }
            }

            InnerInit();
        }
    }

    /// <summary>
    /// Listeners receive the m_selectedUsers list object itself.
    /// </summary>
    public void AskbuttonClick()
    {
        ActionUtility.SafeInvoke(OnAskButtonClick, m_selectedUsers);
    }

    public void ShowLoadingText()
    {
        if (m_loadingText != null)
        {
            m_loadingText.SetActive(true);
        }
    }
}
