using System;
using UnityEngine;

/// <summary>
/// Класс для работы с подключением к интернету
/// </summary>
public class InternetConnection
{
    /// <summary>
    /// Проверяет доступность интернета
    /// </summary>
    public static bool IsAvailable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

    /// <summary>
    /// Проверить и если есть интернет, то выполнить действие
    /// </summary>
    public static void CheckAndDo(Action task)
    {
        // Without a connection the no-internet popup is shown and the task is dropped; a null task
        // with a connection does nothing.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.NoInternetPopup, null);
        else if (task != null)
            task();
    }
}
