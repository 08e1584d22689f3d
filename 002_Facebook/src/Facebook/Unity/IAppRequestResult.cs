namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result of calls to <see cref="FB.AppRequest(string, string[], string[], IEnumerable{object}, int?, string, string, FacebookDelegate{IAppRequestResult})"/>.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request id from the result.
        /// </summary>
        string RequestID
        {
            // As with every IResult, read RequestID and To only when Error is null and Cancelled
            // is false.
            get;
        }

        /// <summary>
        /// Gets the to list from the result.
        /// </summary>
        IEnumerable<string> To
        {
            get;
        }
    }
}
