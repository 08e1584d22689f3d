using UnityEngine;

/// <summary>
/// Окно обновления игры.
/// </summary>
public class UpdateGameWindow : SystemUI.Popup
{
    /// <summary>
    /// Opens the store page through the market: URI scheme; no success result comes back.
    /// </summary>
    public void OpenMarket()
    {
        Application.OpenURL("market://details?id=org.elnotor.puzzle");
    }
}
