namespace Facebook.Unity
{
    /// <summary>
    /// Modes to share.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// The automatic.
        /// </summary>
        AUTOMATIC,
        /// <summary>
        /// The native.
        /// </summary>
        NATIVE,
        /// <summary>
        /// The web.
        /// </summary>
        WEB,
        /// <summary>
        /// The feed.
        /// </summary>
        FEED
    }
}
