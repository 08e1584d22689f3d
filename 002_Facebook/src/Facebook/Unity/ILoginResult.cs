namespace Facebook.Unity
{
    /// <summary>
    /// The result of a Facebook login.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the current <see cref="AccessToken"/>.
        /// </summary>
        AccessToken AccessToken
        {
            // Check Error and Cancelled before using AccessToken from this result.
            get;
        }
    }
}
