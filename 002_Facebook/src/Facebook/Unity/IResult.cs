namespace Facebook.Unity
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A basic result to a call could be IAppRequestResult, IShareResult, etc.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// This will be null if result did not have an Error.
        /// An Error can be a client side generated Error or an error returned from Facebook.
        /// </summary>
        string Error
        {
            // Success is Error == null; Cancelled is a separate flag.
            get;
        }

        /// <summary>
        /// Dictionary representing the result. Can be null.
        /// </summary>
        IDictionary<string, object> ResultDictionary
        {
            // Both ResultDictionary and RawResult can be null, so null-check them before parsing.
            get;
        }

        /// <summary>
        /// The raw result from the call. Can be null.
        /// </summary>
        string RawResult
        {
            get;
        }

        /// <summary>
        /// True if the request was cancelled.
        /// </summary>
        bool Cancelled
        {
            get;
        }
    }
}
