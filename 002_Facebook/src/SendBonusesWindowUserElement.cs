/*
 * Shows one friend row in the send-bonuses list. Init matches the friend's NetworkId to a network
 * friend, requests the avatar, fills the name and level text and turns the toggle on. Click
 * forwards the toggle state and that user through OnSelect.
 */
using System.Linq;
using System;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;

public class SendBonusesWindowUserElement : MonoBehaviour
{
    [SerializeField] private Image m_avatar;
    [SerializeField] private Text m_firstName;
    [SerializeField] private Text m_lastName;
    [SerializeField] private Text m_level;
    [SerializeField] private Toggle m_toggle;

    private User m_user;

    public event Action<bool, User> OnSelect;

    //------------------------------------------------------------------
    public void Init(UserData.Settings.FriendConfig friendConfig, ProfilePreview friendProfile)
    {
        // First throws if no network friend has this id.
        m_user = MainManager.Inst.SocialManager.Network.Friends.First(a => a.Id == friendConfig.NetworkId);

        m_user.AvatarRequest((tex) =>
                             {
                                 // Covers the whole texture with a centred pivot, built when the
                                 // avatar arrives.
                                 m_avatar.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                             });

        // Each row starts selected, matching SendBonusesWindow.Show, which adds each shown id to
        // m_ids.
        m_toggle.isOn = true;
        m_firstName.text = m_user.FirstName;
        m_lastName.text = m_user.LastName;
        // CurrentIndex is zero-based, so index 0 shows as level 1.
        m_level.text = LocalizationManager.Instance.GetString("on_level") + " " + (friendProfile.CurrentIndex + 1);
    }

    //------------------------------------------------------------------
    public void Click(bool flag)
    {
        Core.Utility.ActionUtility.SafeInvoke(OnSelect, flag, m_user);
    }
}
