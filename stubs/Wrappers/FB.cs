// Stands in for the Facebook SDK's FB facade: it starts, but nobody ever logs in (a login comes back cancelled, Graph calls and requests answer "not logged in"); app events, purchases and requests are kept for tests.
namespace Facebook.Unity
{
    using System.Collections.Generic;

    public static class FB
    {
        public const string NotLoggedIn = "not logged in";

        public static readonly List<(string Name, float? ValueToSum, Dictionary<string, object> Parameters)> AppEvents =
            new List<(string Name, float? ValueToSum, Dictionary<string, object> Parameters)>();

        public static readonly List<(float Amount, string Currency)> Purchases = new List<(float Amount, string Currency)>();

        public static readonly List<(string Data, List<string> To)> AppRequests = new List<(string Data, List<string> To)>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
                callback(new LoginResult());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
                callback(new LoginResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData = null)
        {
            // Unlike the SDK, which sends the Graph request, this answers the NotLoggedIn error
            // even when a token has been set.
            if (callback != null)
                callback(new GraphResult(NotLoggedIn));
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            AppRequests.Add((data, to == null ? null : new List<string>(to)));
            if (callback != null)
                callback(new AppRequestResult(NotLoggedIn));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            AppEvents.Add((logEvent, valueToSum, parameters));
        }

        public static void LogPurchase(float logPurchase, string currency)
        {
            Purchases.Add((logPurchase, currency));
        }
    }
}
