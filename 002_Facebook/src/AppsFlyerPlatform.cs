using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyerPlatform : AnalyticsPlatform
{
    public AppsFlyerPlatform()
    {
    }

    public override void Init()
    {
    }

    public override void Stop()
    {
    }

    public override void NewPlayerEvent(Dictionary<string, object> parameters)
    {
    }

    public override void ClientDeviceEvent(Dictionary<string, object> parameters)
    {
    }

    public override void SocialConnectEvent(Dictionary<string, object> parameters)
    {
    }

    protected override void DefaultSendEventInternal(string eventName, Dictionary<string, object> parameters)
    {
    }

    public override void InappPurchaseEvent(Dictionary<string, object> parameters)
    {
		if (!DevIds.Contains(SystemInfo.deviceUniqueIdentifier))
        {
            var price = (float) parameters["PriceFloat"];
            var itemType = (string) parameters["Item Type"];
            var itemId = (string) parameters["Item ID"];
            var currency = (string) parameters["Currency"];
            var parrots = (int) parameters["Parrots"];

            AppsFlyerWrapper.Instance.TrackInappPurchase(
                    price,
                    itemType,
                    itemId,
                    currency,
                    parrots);
        }
    }
}
