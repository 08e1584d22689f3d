// Stands in for the Mixpanel SDK's facade: keeps the events, charges and properties; a tweak answers the default given, as with no A/B test running.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class MixpanelWrapper
{
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static readonly List<float> Charges = new List<float>();

    public static readonly Dictionary<string, object> SuperProperties = new Dictionary<string, object>();

    public static readonly Dictionary<string, object> PeopleProperties = new Dictionary<string, object>();

    public static string Token { get; private set; }

    public static string DistinctId { get; private set; }

    public static void Init(string token)
    {
        Token = token;
    }

    public static void Identify(string distinctId)
    {
        DistinctId = distinctId;
    }

    public static void Stop()
    {
        Token = null;
    }

    /// <summary>
    /// Events are kept, not queued, so there is nothing to send.
    /// </summary>
    public static void Flush()
    {
    }

    /// <summary>
    /// Mixpanel's A/B editor; there is none here.
    /// </summary>
    public static void ConnectToEditor()
    {
    }

    public static T GetTweak<T>(string name, T defaultValue)
    {
        return defaultValue;
    }

    public static void SendEvent(string eventName, Dictionary<string, object> properties)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, properties));
    }

    public static void TrackCharge(float amount)
    {
        Charges.Add(amount);
    }

    /// <summary>
    /// The super property as a whole number; 0 when unset.
    /// </summary>
    public static int GetIntSuperProperty(string key)
    {
        object value;
        return SuperProperties.TryGetValue(key, out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
    }

    public static void AddSuperProperty(string key, object value)
    {
        SuperProperties[key] = value;
    }

    public static void AddSuperPropertiesMap(Dictionary<string, object> map)
    {
        foreach (KeyValuePair<string, object> pair in map)
            SuperProperties[pair.Key] = pair.Value;
    }

    public static void SetPeopleProperty(string key, object value)
    {
        PeopleProperties[key] = value;
    }

    public static void SetPeoplePropertiesMap(Dictionary<string, object> map)
    {
        foreach (KeyValuePair<string, object> pair in map)
            PeopleProperties[pair.Key] = pair.Value;
    }

    public static void IncrementPeopleProperty(string key, double delta)
    {
        object value;
        PeopleProperties[key] = (PeopleProperties.TryGetValue(key, out value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0) + delta;
    }
}
