namespace Facebook.Unity.Mobile.Android
{
    /// <summary>
    /// Interface so that we can mock the static calls to the android plugin.
    /// </summary>
    internal interface IAndroidJavaClass
    {
        /// <summary>
        /// The generic overload takes no arguments; use the void overload to pass args.
        /// </summary>
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
