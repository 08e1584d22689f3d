/*
 * Ties this tutorial to the start-game window. Selecting a friend, clicking start or pressing Ok
 * each unhooks both window events and closes the popup.
 */
using Core.Utility;
using System;
using UnityEngine;

public class TutorialFriendChoicePopup : TutorialPopup
{
    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake and removed only in Close.
        Interface.Inst.GetStartGameWindow().OnFriendSelected += OnFriendSelected;
        Interface.Inst.GetStartGameWindow().OnStartGameClicked += OnStartGameClicked;
    }

    private void OnStartGameClicked(UserData.Progress.Level level, UserData.Settings.FriendConfig friendConfig, string startFrom)
    {
        Close();
    }

    private void OnFriendSelected()
    {
        Close();
    }

    public override void HideOk()
    {
        // Ok selects the first friend before closing.
        Interface.Inst.GetStartGameWindow().FriendSelect(0);
        Close();
    }

    private void Close()
    {
        Interface.Inst.GetStartGameWindow().OnFriendSelected -= OnFriendSelected;
        Interface.Inst.GetStartGameWindow().OnStartGameClicked -= OnStartGameClicked;
        base.HideOk();
    }
}
