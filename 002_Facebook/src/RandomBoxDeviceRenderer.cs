/// <summary>
/// The random-box machine in the café.
/// </summary>
public class RandomBoxDeviceRenderer : ItemRenderer
{
    /// <summary>
    /// The tutorial for the bought machine shows once, after it is placed.
    /// </summary>
    public void ShowTutorial()
    {
        if (!ProfileWrapper.Inst.Tutorial[TutorialType.RandomBoxDeviceBuy])
        {
            PopupManager.Inst.ShowPopup<TutorialPopup>(BalanceWrapper.Inst.Settings.General.PopupSettings.RandomBoxBuyTutorial, TutorialType.RandomBoxDeviceBuy);
        }
    }
}
