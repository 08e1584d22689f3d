/*
 * Popup that offers to continue the level for the diamond price in FiveMovesCost. Show sets the
 * price and enables the button only when the wallet can pay. AddMoves charges the price and
 * resumes with EndGameUnpause(true), and cancelling ends the game with EndGameUnpause(false).
 */
using UI;
using UserData.Settings;
using UnityEngine.UI;
using UnityEngine;
using UI.Extensions;
using GameData.Progress;
using GameHudItems;
using Puzzle.Conditions;
using Puzzle;

public class RedeemBarWindow : Popup
{
    [SerializeField]
    private Image m_moneyIcon;
    [SerializeField]
    private Text m_costLabel;
    [SerializeField]
    private Button m_addMovesButton;

    private Money m_cost;

    public override void Show()
    {
        base.Show();

        m_cost = new Money(Currency.Dimonds);
        m_cost.Count = BalanceWrapper.Inst.Settings.General.Board.FiveMovesCost;
        m_moneyIcon.sprite = InterfaceHelper.GetSprite(Currency.Dimonds);
        m_costLabel.text = m_cost.Count.ToString();
        m_addMovesButton.interactable = ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_cost);
    }

    public void AddMoves()
    {
        MusicManager.Inst.ButtonClick();

        // Checked again at press time; without enough diamonds the press does nothing and the
        // popup stays open.
        if (ProfileWrapper.Inst.Wallet.HasMoneyForPrice(m_cost))
        {
            ProfileWrapper.Inst.Wallet[Currency.Dimonds] -= m_cost.Count;
            HideOk();
            GameManager.Inst.EndGameUnpause(true);
        }
    }

    public override void HideCancel()
    {
        base.HideCancel();
        GameManager.Inst.EndGameUnpause(false);
    }
}
