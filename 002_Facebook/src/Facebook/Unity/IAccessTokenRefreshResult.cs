namespace Facebook.Unity
{
    /// <summary>
    /// The result of a call to refresh the current <see cref="Facebook.Unity.AccessToken"/>.
    /// </summary>
    /// <example>
    /// <code>
    /// FB.LogInWithPublishPermissions(null, HandlePermissions);
    ///
    /// //  this method might be called after calls to various FB.API() methods
    /// public void HandlePermissions(IAccessTokenRefreshResult result) {
    ///     if (result.Error != null)
    ///     {
    ///         LogUtilities.DebugLogError("Error refreshing access token: " + result.Error);
    ///     }
    ///     else if (!result.Cancelled)
    ///     {
    ///         DealWith(result.AccessToken.Permissions);
    ///     }
    /// }
    /// </code>
    /// </example>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// The refreshed token. The example reads it only when Error is null and Cancelled is
        /// false.
        /// </summary>
        AccessToken AccessToken
        {
            get;
        }
    }
}
