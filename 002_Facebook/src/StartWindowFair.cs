/*
 * Start window for fair levels. Starting behaves as in the base StartWindow, while Exit clears the
 * fair levels' PlayedFromBook flag and then hides.
 */
using UnityEngine;
using Puzzle;
using Puzzle.Steps;
using UI;
using UI.Extensions;
using GameData.Progress;
using UserData.Settings;
using UserData.Progress;
using UserData;

public class StartWindowFair : StartWindow
{
    public override void OnStartClick()
    {
        base.OnStartClick();
    }

    public void Exit()
    {
        ProfileWrapper.Inst.Levels.FairLevels.PlayedFromBook = false;
        Hide();
    }
}
