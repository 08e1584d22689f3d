// Stands in for the Vungle SDK: takes the app ids and keeps them; no advert is ever available.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
#pragma warning disable CS0067 // no ad ever plays, so it is never raised
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
#pragma warning restore CS0067

    public static string AndroidAppId { get; private set; }

    public static void init(string androidAppId, string iosAppId, string winAppId)
    {
        AndroidAppId = androidAppId;
    }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    /// <summary>
    /// With no advert available nothing plays, so onAdFinishedEvent is not raised.
    /// </summary>
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
    }
}
