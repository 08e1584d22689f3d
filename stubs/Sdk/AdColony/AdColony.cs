// Stands in for the AdColony SDK: takes the configuration and keeps it; no video is ever available.
using System;

public static class AdColony
{
#pragma warning disable CS0067 // no ad ever plays, so it is never raised
    public static event Action<bool> OnVideoFinished;
#pragma warning restore CS0067

    public static string AppId { get; private set; }

    public static string[] ZoneIds { get; private set; }

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        AppId = appId;
        ZoneIds = zoneIds;
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return false;
    }

    /// <summary>
    /// With no video available nothing plays, so OnVideoFinished is not raised.
    /// </summary>
    public static void ShowVideoAd(string zoneId)
    {
    }
}
