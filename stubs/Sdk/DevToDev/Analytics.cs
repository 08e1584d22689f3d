// Stands in for the DevToDev analytics SDK: accepts every event and keeps it in a list for tests.
namespace DevToDev
{
    using System.Collections.Generic;

    public enum Gender
    {
        unknown,
        male,
        female
    }

    public enum AccrualType
    {
        Earned
    }

    public enum SocialNetwork
    {
        Facebook
    }

    public class CustomEventParams
    {
        private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public Dictionary<string, object> Params
        {
            get { return m_params; }
        }

        public void AddParam(string key, string value)
        {
            m_params[key] = value;
        }

        public void AddParam(string key, int value)
        {
            m_params[key] = value;
        }

        public void AddParam(string key, double value)
        {
            m_params[key] = value;
        }
    }

    public static class Analytics
    {
        /// <summary>
        /// Every call but Initialize: the method's name and its arguments in order.
        /// </summary>
        public static readonly List<KeyValuePair<string, object[]>> Events = new List<KeyValuePair<string, object[]>>();

        public static string AppId { get; private set; }

        /// <summary>
        /// The secret key is ignored in this stub, unlike DevToDev, which needs it with the app id
        /// to send data.
        /// </summary>
        public static void Initialize(string appId, string secretKey)
        {
            AppId = appId;
        }

        public static void CurrentLevel(int level)
        {
            Keep("CurrentLevel", level);
        }

        public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            Keep("RealPayment", paymentId, inAppPrice, inAppName, inAppCurrencyISOCode);
        }

        public static void InAppPurchase(string purchaseType, string purchaseId, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            Keep("InAppPurchase", purchaseType, purchaseId, purchaseAmount, purchasePrice, purchaseCurrency);
        }

        public static void SocialNetworkPost(SocialNetwork socialNetwork, string postReason)
        {
            Keep("SocialNetworkPost", socialNetwork, postReason);
        }

        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType)
        {
            Keep("CurrencyAccrual", amount, currencyName, accrualType);
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Keep("CustomEvent", eventName, eventParams);
        }

        /// <summary>
        /// Events are only kept in memory in this stub and never sent, unlike DevToDev, which
        /// reports them to its servers.
        /// </summary>
        private static void Keep(string name, params object[] args)
        {
            Events.Add(new KeyValuePair<string, object[]>(name, args));
        }
    }
}
