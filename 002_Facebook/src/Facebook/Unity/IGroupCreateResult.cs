namespace Facebook.Unity
{
    /// <summary>
    /// Result from creating a group.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the id of the group from result.
        /// </summary>
        string GroupId
        {
            // GroupId is meaningful only when Error is null and not Cancelled.
            get;
        }
    }
}
