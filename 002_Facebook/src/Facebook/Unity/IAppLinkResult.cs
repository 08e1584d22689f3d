namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result interface for when an attempt has been made to get a deferred applink.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <value>The URL.</value>
        string Url
        {
            get;
        }

        /// <summary>
        /// TargetUrl, Ref and Extras sit beside Url; read them only after checking Error.
        /// </summary>
        string TargetUrl
        {
            get;
        }

        string Ref
        {
            get;
        }

        IDictionary<string, object> Extras
        {
            get;
        }
    }
}
