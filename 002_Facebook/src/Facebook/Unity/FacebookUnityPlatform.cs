namespace Facebook.Unity
{
    /// <summary>
    /// Enumeration of platform types.
    /// </summary>
    public enum FacebookUnityPlatform
    {
        /// <summary>
        /// Unknown is first, so an unset value reads as Unknown.
        /// </summary>
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
