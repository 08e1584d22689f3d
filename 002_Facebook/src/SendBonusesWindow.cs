/*
 * Lets the player send a bonus to friends. Show lists friends that have a profile, ordered by
 * CurrentIndex, fills as many element slots as exist, preselects each shown friend's id in m_ids
 * and hides the spare slots. Element toggles then add or remove ids, and the send button is
 * disabled and greyed when none remain. On send, friends at or past the PlusNFriendSteps
 * availability index receive the item type set by Init (AddMoves by default); the others receive a
 * life.
 */
using System.Linq;
using System.Collections.Generic;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;

public class SendBonusesWindow : Interface.Part
{
    [SerializeField] private List<SendBonusesWindowUserElement> m_elements;
    [SerializeField] private Button m_sendButton;
    [SerializeField] private Image m_sendButtonImage;

    private List<string> m_ids;
    private SocialItemType m_itemType = SocialItemType.AddMoves;

    //------------------------------------------------------------------
    private void Start()
    {
        // Subscribed once per element, for the component's lifetime.
        foreach (SendBonusesWindowUserElement item in m_elements)
        {
            item.OnSelect += OnElementSelectHandler;
        }
    }

    //------------------------------------------------------------------
    public override void Show()
    {
        // Rebuilt on each Show, dropping selections from any earlier showing.
        m_ids = new List<string>();
        List<UserData.Settings.FriendConfig> friends = ProfileWrapper.Inst.Friends.All;
        Dictionary<UserData.Settings.FriendConfig, ProfilePreview> friendsProfile = new Dictionary<UserData.Settings.FriendConfig, ProfilePreview>();
        foreach (UserData.Settings.FriendConfig friend in friends)
        {
            if (friend.Profile != null)
            {
                friendsProfile.Add(friend, friend.Profile);
            }
        }

        // base.Show runs only when at least one friend has a profile, but the slots below are
        // filled or hidden either way.
        if (friendsProfile.Count > 0)
        {
            base.Show();
        }

        int i = 0;
        // Friends beyond m_elements.Count are neither shown nor selected.
        foreach (var friend in friendsProfile.OrderBy(a => a.Value.CurrentIndex))
        {
            m_elements[i].Init(friend.Key, friend.Value);
            m_elements[i].gameObject.SetActive(true);
            // The Contains check keeps a NetworkId from being added twice.
            if (!m_ids.Contains(friend.Key.NetworkId))
            {
                m_ids.Add(friend.Key.NetworkId);
            }

            ++i;
            if (i >= m_elements.Count)
            {
                break;
            }
        }

        // i continues from the number of filled slots; e.g. 3 friends and 5 slots hide slots 3 and
        // 4.
        for (; i < m_elements.Count; ++i)
        {
            m_elements[i].gameObject.SetActive(false);
        }
    }

    //------------------------------------------------------------------
    public void Init(SocialItemType itemType)
    {
        m_itemType = itemType;
    }

    //------------------------------------------------------------------
    private void OnElementSelectHandler(bool select, User user)
    {
        if (select)
        {
            if (!m_ids.Contains(user.Id))
            {
                m_ids.Add(user.Id);
            }
        }
        else
        {
            if (m_ids.Contains(user.Id))
            {
                m_ids.Remove(user.Id);
            }
        }

        // With nothing selected, the button is disabled and its image drawn at half brightness.
        if (m_ids.Count == 0)
        {
            m_sendButton.enabled = false;
            m_sendButtonImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        else
        {
            m_sendButton.enabled = true;
            m_sendButtonImage.color = new Color(1.0f, 1.0f, 1.0f, 1f);
        }
    }

    //------------------------------------------------------------------
    public void SendButtonClick()
    {
        List<string> friendsForAddMoves = new List<string>();
        List<string> friendsForAddLives = new List<string>();

        foreach (string id in m_ids)
        {
            // E.g. with AvailableFrom 10, a friend at CurrentIndex 12 gets m_itemType and a friend
            // at index 4 gets a life.
            if (ProfileWrapper.Inst.Friends[id].Profile.CurrentIndex >= BalanceWrapper.Inst.Settings.General.BonusesSettings[BonusType.PlusNFriendSteps].AvailableFrom)
            {
                friendsForAddMoves.Add(id);
            }
            else
            {
                friendsForAddLives.Add(id);
            }
        }

        // Each group gets at most one SendItem call carrying all of its ids.
        if (friendsForAddMoves.Count > 0)
        {
            MainManager.Inst.SocialManager.SendItem(m_itemType, "Gift", string.Empty, friendsForAddMoves.ToArray());
        }

        if (friendsForAddLives.Count > 0)
        {
            MainManager.Inst.SocialManager.SendItem(SocialItemType.Life, "Gift", string.Empty, friendsForAddLives.ToArray());
        }

        Hide();
    }
}
