using UnityEngine;

/// <summary>
/// The cash box: its coin counter sits on a canvas of its own, hidden while the box is placed.
/// </summary>
public class MoneyMachineRenderer : ItemRenderer
{
    [SerializeField] private Canvas m_canvas;

    public void ChangeVisibleCanvas(bool visible)
    {
        if (m_canvas != null)
        {
            m_canvas.enabled = visible;
        }
    }

    /// <summary>
    /// The cash box tutorial shows once, after the first box is placed.
    /// </summary>
    public void ShowTutorial()
    {
        if (!ProfileWrapper.Inst.Tutorial[TutorialType.Cashbox])
        {
            PopupManager.Inst.ShowPopup<TutorialPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.CashboxTutorial, TutorialType.Cashbox);
        }
    }
}
