// Stands in for the AppsFlyer SDK: keeps its settings and the tracked events for tests; conversion data never arrives.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>
    /// Every TrackAndroidEvent call: the event name and the Java map of its values.
    /// </summary>
    public static readonly List<KeyValuePair<string, AndroidJavaObject>> Events = new List<KeyValuePair<string, AndroidJavaObject>>();

    public static string AppsFlyerKey { get; private set; }

    public static string CustomerUserId { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        AppsFlyerKey = key;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserId = id;
    }

    public static void loadConversionData(string callbackObject, string callbackMethod)
    {
    }

    public static void TrackAndroidEvent(string eventName, AndroidJavaObject eventValues)
    {
        Events.Add(new KeyValuePair<string, AndroidJavaObject>(eventName, eventValues));
    }
}
