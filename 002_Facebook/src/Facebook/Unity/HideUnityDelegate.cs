namespace Facebook.Unity
{
    using System;

    /// <summary>
    /// Delegate registered and called from within the platform specific dlls.
    /// </summary>
    /// <param name="isUnityShown">
    /// True if unity is now shown, false if Unity is now hidden.
    /// </param>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
