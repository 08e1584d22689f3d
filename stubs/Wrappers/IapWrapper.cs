// Stands in for the app store's billing: lists the products the balance names and answers every purchase unpaid; only a test's own call to TestPays makes it pay.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UserData.Settings;

public class IapWrapper
{
    private static readonly IapWrapper s_instance = new IapWrapper();

    private static bool s_testPays;

    private readonly List<string> m_purchases = new List<string>();

    public static IapWrapper Instance
    {
        get { return s_instance; }
    }

    public bool Initialized { get; private set; }

    /// <summary>
    /// The product ids of every purchase asked for, paid or not.
    /// </summary>
    public List<string> Purchases
    {
        get { return m_purchases; }
    }

    /// <summary>
    /// For tests only: with pays set, every purchase is paid and gets an order id.
    /// </summary>
    public static void TestPays(bool pays)
    {
        s_testPays = pays;
    }

    public void Init()
    {
        Initialized = true;
    }

    /// <summary>
    /// The store's entry for every in-app product and offer of the balance: its key, name and
    /// description, and its Parrots as the price (the store stand-in knows no currency).
    /// </summary>
    public void GetProductsInfo(Action<List<InappProduct>> onProducts)
    {
        InappsSettings settings = BalanceWrapper.Inst.Settings.General.InappsSettings;
        onProducts(settings.Inapps.Concat(settings.OfferInapps)
            .Select(c => new InappProduct(c.Key, c.Name, c.Parrots.ToString(CultureInfo.InvariantCulture), c.Description))
            .ToList());
    }

    /// <summary>
    /// Answers (success, cancelled, order id): unpaid is (false, false, null).
    /// </summary>
    public void PurchaseConsumableProduct(string productId, Action<bool, bool, string> onResult)
    {
        m_purchases.Add(productId);
        if (s_testPays)
            onResult(true, false, "test-order-" + m_purchases.Count);
        else
            onResult(false, false, null);
    }
}
