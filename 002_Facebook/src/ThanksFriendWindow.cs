/*
 * Thanks popup for a friend. Init must run first: it stores the friend config and shows it with
 * zero score and place. Show hides the current level's result screen before appearing, and
 * ThanksClick sends a Thanks item to the friend's network id, then closes.
 */
using UnityEngine;
using UI;
using UserData.Settings;
using UserData.Progress;
using UI.Extensions;
using GameData.Progress;

public class ThanksFriendWindow : Interface.Part
{
    private FriendConfig m_friend;
    [SerializeField]
    private FriendBestScoreInfo m_friendInfo;

    public override void Show()
    {
        Interface.Inst.GetResultScreen(GameManager.Inst.Board.Data.Level.Config).Hide();
        base.Show();
    }

    public void Init(FriendConfig friendConfig)
    {
        m_friend = friendConfig;
        m_friendInfo.Init(friendConfig, friendConfig.Guid, 0, 0, true);
    }

    public void ThanksClick()
    {
        MainManager.Inst.SocialManager.SendItem(SocialItemType.Thanks, "Thanks", string.Empty, new string[] { m_friend.NetworkId });
        Hide();
    }
}
