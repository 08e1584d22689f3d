namespace Facebook.Unity.Mobile
{
    /// <summary>
    /// Interface when we are calling into the mobile facebook c++ sdk.
    /// </summary>
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        /// <summary>
        /// Called from mobile sdk when app invite completes.
        /// </summary>
        /// <param name="message">The result.</param>
        void OnAppInviteComplete(string message);

        /// <summary>
        /// Called from mobile sdk when fetch deferred applink completes.
        /// </summary>
        /// <param name="message">The result.</param>
        void OnFetchDeferredAppLinkComplete(string message);

        /// <summary>
        /// Called from mobile sdk when refresh current access token completes.
        /// </summary>
        /// <param name="message">The result.</param>
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
