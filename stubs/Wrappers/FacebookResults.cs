// Stands in for the Facebook SDK's result classes: the answers FB gives, built on 002's result interfaces.
namespace Facebook.Unity
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class FacebookResult : IResult
    {
        public FacebookResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }
    }

    /// <summary>
    /// The player closed the login dialog: no error, cancelled, no token.
    /// </summary>
    internal class LoginResult : FacebookResult, ILoginResult
    {
        public LoginResult()
            : base(null, true)
        {
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal class GraphResult : FacebookResult, IGraphResult
    {
        public GraphResult(string error)
            : base(error, false)
        {
        }

        public IList<object> ResultList { get; private set; }

        public Texture2D Texture { get; private set; }
    }

    internal class AppRequestResult : FacebookResult, IAppRequestResult
    {
        public AppRequestResult(string error)
            : base(error, false)
        {
        }

        public string RequestID { get; private set; }

        public IEnumerable<string> To { get; private set; }
    }
}
