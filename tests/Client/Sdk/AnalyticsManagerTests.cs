/*
 * Sends one store purchase through PuzzleAnalyticsManager.InappPurchase and checks the call each
 * platform recorded, after clearing all the lists so that only this purchase is seen.
 */
using System.Linq;
using ChartboostSDK;
using DevToDev;
using Facebook.Unity;
using Tests.Client.Managers;
using UserData.Progress;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Sdk
{
    [Collection("Engine")]
    public class AnalyticsManagerTests
    {
        [Fact]
        public void AStorePurchaseReachesEachPlatformUnderItsKeys()
        {
            PuzzleAnalyticsManager analytics = PuzzleAnalyticsManagerTests.StartAnalytics();
            FB.Purchases.Clear();
            MixpanelWrapper.Charges.Clear();
            MixpanelWrapper.Events.Clear();
            Chartboost.TrackedPurchases.Clear();
            Analytics.Events.Clear();
            AppsFlyer.Events.Clear();
            var inapp = new InappSettings { Key = "coins_pack", PurchaseAmount = 100, Parrots = 3 };
            // The price is given as "0,99" with a comma, yet every platform receives 0.99, either
            // as a float or as the string "0.99".
            var product = new InappProduct("coins_pack", "Coins", "0,99", "A pack", "USD");

            analytics.InappPurchase(inapp, product, "order-1", 2f, InappActionType.FirstPurchase, false);

            Assert.Equal((0.99f, "USD"), Assert.Single(FB.Purchases));
            Assert.Single(AppsFlyer.Events);
            Assert.Equal(0.99f, Assert.Single(MixpanelWrapper.Charges));
            var purchase = MixpanelWrapper.Events.Single(e => e.Key == "purchase").Value;
            Assert.Equal("FirstPurchase", purchase["itemType"]);
            // amount is 200, that is PurchaseAmount 100 times the 2 passed to InappPurchase.
            Assert.Equal(200, purchase["amount"]);
            Assert.Equal(3, purchase["parrots"]);
            Assert.Equal("order-1", purchase["orderID"]);
            // The tracked purchase is seven strings: the key three times, the price and currency,
            // the order id, and an empty last field.
            Assert.Equal(new[] { "coins_pack", "coins_pack", "0.99", "USD", "coins_pack", "order-1", string.Empty }, Assert.Single(Chartboost.TrackedPurchases));
            Assert.Equal(new object[] { "order-1", 0.99f, "coins_pack", "USD" }, Analytics.Events.Single(e => e.Key == "RealPayment").Value);
        }
    }
}
