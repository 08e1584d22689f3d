// Stands in for the Chartboost SDK's purchase tracking: keeps each reported Google Play purchase for tests.
namespace ChartboostSDK
{
    using System.Collections.Generic;

    public static class Chartboost
    {
        /// <summary>
        /// Every trackInAppGooglePlayPurchaseEvent call: its seven arguments in order.
        /// </summary>
        public static readonly List<string[]> TrackedPurchases = new List<string[]>();

        public static void trackInAppGooglePlayPurchaseEvent(string title, string description, string price, string currency,
            string productID, string purchaseData, string purchaseSignature)
        {
            TrackedPurchases.Add(new[] { title, description, price, currency, productID, purchaseData, purchaseSignature });
        }
    }
}
