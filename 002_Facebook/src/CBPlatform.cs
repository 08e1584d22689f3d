using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChartboostSDK;

public class CBPlatform : AnalyticsPlatform
{
    public CBPlatform()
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
            var itemId = (string) parameters["Item ID"];

            Chartboost.trackInAppGooglePlayPurchaseEvent(
                    itemId,
                    itemId,
                    (string) parameters["Price"],
                    (string) parameters["Currency"],
                    itemId,
                    (string) parameters["Order ID"],
                    string.Empty);
        }
    }
}
