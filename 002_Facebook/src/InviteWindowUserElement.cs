/*
 * Represents one selectable user cell. Init shows the user's name, requests the avatar when the
 * object is active, and sets the toggle without raising OnClick. OnEnable retries the avatar for
 * cells that were inactive during Init. Click forwards toggle changes to OnClick except while Init
 * is setting the toggle.
 */
using System;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;

public class InviteWindowUserElement : MonoBehaviour
{
    [SerializeField] private Image m_icon;
    [SerializeField] private Text m_name;
    [SerializeField] private Toggle m_toggle;

    private User m_user;
    private bool m_inited;
    private bool m_noClick;

    public User User { get { return m_user; } }

    public event Action<User, bool> OnClick;

    public void Init(User user, bool selected)
    {
        // The name and avatar reload only when the user object changes, so reinitialising with the
        // same user just updates the tick.
        if (m_user != user)
        {
            m_user = user;

            m_name.text = user.FirstName + " " + user.LastName;
            m_icon.sprite = null;

            if (gameObject.activeInHierarchy == true)
            {
                User requested = m_user;
                m_user.AvatarRequest(tex => 
                {
                    // A reply can arrive after the cell has been reused for another user;
                    // comparing against the captured user discards stale avatars.
                    if (m_user != requested) return;
                    m_icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(1, 1)); 
                });
            }
        }

        m_noClick = true;
        m_toggle.isOn = selected;
        m_noClick = false;

        m_inited = true;
    }

    private void OnEnable()
    {
        if (m_icon.sprite == null && m_inited == true)
        {
            User requested = m_user;
            m_user.AvatarRequest(tex => { if (m_user == requested) m_icon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(1, 1)); });
        }
    }

    public void Click(bool value)
    {
        if (m_noClick == false)
        {
            ActionUtility.SafeInvoke(OnClick, m_user, value);
        }
    }

    public void Select(bool value)
    {
        m_toggle.isOn = value;
    }
}
