namespace Facebook.Unity
{
    /// <summary>
    /// Result of a share.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the post identifier.
        /// </summary>
        string PostId
        {
            // Read PostId only after Error is null and Cancelled is false.
            get;
        }
    }
}
