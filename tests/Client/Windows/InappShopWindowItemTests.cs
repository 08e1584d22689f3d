using System.Collections.Generic;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Windows
{
    [Collection("Engine")]
    public class InappShopWindowItemTests
    {
        [Fact]
        public void APurchaseTheStoreLeavesUnpaidCreditsNothing()
        {
            EngineHost.Reset();
            BalanceWrapper.Reload();
            ProfileWrapper.LoadNew();
            Widgets.Main();
            var inapp = new InappSettings { Key = "coins_100", PurchaseAmount = 100, Parrots = 2 };
            BalanceWrapper.Inst.Settings.General.InappsSettings.Inapps.Add(inapp);
            List<InappProduct> products = null;
            // Products stays null unless the callback runs before the next line, so the Find below
            // depends on the list being answered at once.
            IapWrapper.Instance.GetProductsInfo(list => products = list);
            InappShopWindowItem item = Widgets.Add<InappShopWindowItem>();
            item.Init(inapp, products.Find(p => p.ProductId == "coins_100"), null, true);
            int coins = ProfileWrapper.Inst.Wallet[Currency.Coins];

            item.OnClick();

            // The click only records the product key as the latest purchase. It credits no coins
            // and stores no purchase data.
            Assert.Equal("coins_100", IapWrapper.Instance.Purchases[IapWrapper.Instance.Purchases.Count - 1]);
            Assert.Equal(coins, ProfileWrapper.Inst.Wallet[Currency.Coins]);
            Assert.Equal(0, ProfileWrapper.Inst.PurchasesData.Count);
            // Input is enabled again once the click has been handled.
            Assert.True(MainManager.Inst.GetEventSystemEnable());
        }
    }
}
