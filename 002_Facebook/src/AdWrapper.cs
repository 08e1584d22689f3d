/*
 * Picks a rewarded-video ad from three ad networks and reports the outcome to the caller. Init
 * builds the platform list, initialises each platform and subscribes the shared
 * VideoAdClosedHandler to every platform's VideoWasViewed event. ShowVideo adds the caller's
 * handler to a private aggregate event, plays the first platform with a loaded video, logs the
 * show and counts the view. When a platform reports a result, VideoAdClosedHandler passes it to
 * all queued handlers and then clears them. Init must run before HasVideo or ShowVideo, because
 * both read s_adPlatforms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GoogleMobileAds.Api;

using Core.Utility;
using Object = UnityEngine.Object;


public class AdWrapper
{
    /// <summary>
    /// List order sets priority: ShowVideo tries Google, then AdColony, then Vungle, and takes the
    /// first one with a loaded video.
    /// </summary>
    private static List<IAdPlatform> s_adPlatforms;

    /// <summary>
    /// Handlers from pending ShowVideo calls pile up here until the next platform result; two
    /// ShowVideo calls before one close both receive that same result.
    /// </summary>
    private static event Action<bool> VideoWasViewed;

    public static void Init()
    {
        s_adPlatforms = new List<IAdPlatform> { new GoogleMobiLeAdsAdPlatform(), new AdColonyAdPlatform(), new VungleAdPlatform() };

        // Read once per Init from the AdEnable tweak, with true as the second argument; only
        // HasVideo checks it, and ShowVideo does not.
        s_abTestAdEnable = MixpanelWrapper.GetTweak("AdEnable", true);

        foreach (IAdPlatform platform in s_adPlatforms)
        {
            platform.Init();
            platform.VideoWasViewed += VideoAdClosedHandler;
        }
    }

    private static bool s_abTestAdEnable = true;

    public static bool HasVideo()
    {
        return s_abTestAdEnable && s_adPlatforms.Any(a => a.HasVideo());
    }

    public static void ShowVideo(string from, Action<bool> handler)
    {
        foreach (IAdPlatform platform in s_adPlatforms)
        {
            // Example: if the Google interstitial is not loaded but AdColony has a video, AdColony
            // plays and the break ends the loop; if no platform has one, nothing plays and the
            // handler is never subscribed.
            if (platform.HasVideo())
            {
                // The handler is added before the show call, so a result raised during ShowVideo
                // still reaches it.
                VideoWasViewed += handler;
                platform.ShowVideo();
                PuzzleAnalyticsManager.Inst.AdShowEvent("video", from, platform.Name);

                // Randombox views go to their own counter; every other source uses the general
                // one.
                if (from == "Randombox")
                    ProfileWrapper.Inst.AdViewsData.NewRandomboxView();
                else
                    ProfileWrapper.Inst.AdViewsData.NewView();
                break;
            }
        }
    }

    /// <summary>
    /// Forces one platform and skips the availability check, the analytics event and the view
    /// counters.
    /// </summary>
    public static void ShowVideo(string from, Type adPlatformType, Action<bool> handler)
    {
        // First throws InvalidOperationException if no platform has exactly this runtime type;
        // subclasses do not match.
        IAdPlatform platform = s_adPlatforms.First(a => a.GetType() == adPlatformType);
        VideoWasViewed += handler;
        platform.ShowVideo();
    }

    public static bool HasSimple()
    {
        return false;
    }

    public static void ShowSimpleAdNoPayer()
    {
    }

    private static void VideoAdClosedHandler(bool res)
    {
        // Invoke, then clear: each queued handler sees this one result, and the next ShowVideo
        // starts with an empty list.
        VideoWasViewed.SafeInvoke(res);
        VideoWasViewed = null;

        Debug.Log("VideoAdClosed  " + res);
    }
}

/// <summary>
/// The ad objects and the request are static, so all instances share them and a second Init
/// replaces them.
/// </summary>
public class GoogleMobiLeAdsAdPlatform : IAdPlatform
{
    private static InterstitialAd s_videoAd;
    private static InterstitialAd s_simpleAd;

    private static AdRequest s_request;

    private static string s_videoID = "YOUR_ADMOB_VIDEO_AD_UNIT_ID";
    private static string s_simpleAdID = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

    public event Action<bool> VideoWasViewed;

    public string Name
    {
        get { return "GoogleAds"; }
    }

    public void Init()
    {
        s_request = new AdRequest.Builder().AddTestDevice(SystemInfo.deviceUniqueIdentifier).Build();

        ReinitVideoAd();
        ReinitSimpleAd();
    }

    /// <summary>
    /// Each reinit creates a new interstitial and starts loading it; HasVideo stays false until
    /// that load completes.
    /// </summary>
    private void ReinitVideoAd()
    {
        s_videoAd = new InterstitialAd(s_videoID);
        s_videoAd.AdClosed += VideoAdClosedHandler;
        s_videoAd.LoadAd(s_request);
    }

    private void ReinitSimpleAd()
    {
        s_simpleAd = new InterstitialAd(s_simpleAdID);
        s_simpleAd.AdClosed += SimpleAdClosedHandler;
        s_simpleAd.LoadAd(s_request);
    }

    public bool HasVideo()
    {
        return s_videoAd.IsLoaded();
    }

    public void ShowVideo()
    {
        Debug.Log(Name + " " + HasVideo());
        s_videoAd.Show();
    }

    public bool HasSimple()
    {
        return s_simpleAd.IsLoaded();
    }

    public void ShowSimpleAdNoPayer()
    {

    }

    private void AdLoadedHandler(object sender, EventArgs args)
    {
        Debug.Log("AdLoaded");
    }

    private void AdOpenedHandler(object sender, EventArgs args)
    {
        Debug.Log("AdOpened");
    }

    private void AdFailedToLoadHandler(object sender, EventArgs args)
    {
        AdFailedToLoadEventArgs failedArgs = args as AdFailedToLoadEventArgs;
        Debug.Log("AdFailedToLoad: " + failedArgs.Message);
    }

    private void VideoAdClosedHandler(object sender, EventArgs args)
    {
        // A close always reports true; the used ad is then destroyed and a new one loaded so
        // HasVideo can become true again.
        VideoWasViewed.SafeInvoke(true);
        s_videoAd.Destroy();
        ReinitVideoAd();
    }

    private void SimpleAdClosedHandler(object sender, EventArgs args)
    {
        s_simpleAd.Destroy();
        ReinitSimpleAd();
    }
}

/// <summary>
/// Adapter contract: check HasVideo before ShowVideo, and VideoWasViewed carries the result once
/// the ad ends.
/// </summary>
interface IAdPlatform
{
    string Name { get; }

    void Init();

    bool HasVideo();
    void ShowVideo();

    event Action<bool> VideoWasViewed;
}

class AdColonyAdPlatform : IAdPlatform
{
    private static string s_appId = "YOUR_ADCOLONY_APP_ID";
    private static string[] zone_ids = { "YOUR_ADCOLONY_ZONE_ID" };

    public event Action<bool> VideoWasViewed;

    public string Name
    {
        get { return "AdColony"; }
    }

    public void Init()
    {
        AdColony.Configure("1.1", s_appId, zone_ids);

        AdColony.OnVideoFinished += OnVideoFinishedHandler;
    }

    public bool HasVideo()
    {
        // Only the first zone id is checked and shown.
        return AdColony.IsVideoAvailable(zone_ids[0]);
    }

    public void ShowVideo()
    {
        Debug.Log(Name + " " + HasVideo());
        AdColony.ShowVideoAd(zone_ids[0]);
    }

    private void OnVideoFinishedHandler(bool adShown)
    {
        VideoWasViewed.SafeInvoke(adShown);
    }
}

class VungleAdPlatform : IAdPlatform
{
    private static string s_androidAppId = "YOUR_VUNGLE_ANDROID_APP_ID";
    private static string s_iosAppId = string.Empty;
    private static string s_winAppId = string.Empty;

    public event Action<bool> VideoWasViewed;

    public string Name
    {
        get { return "Vungle"; }
    }

    public void Init()
    {
        Vungle.init(s_androidAppId, s_iosAppId, s_winAppId);
        Vungle.onAdFinishedEvent += OnVideoFinishedHandler;
    }

    public bool HasVideo()
    {
        return Vungle.isAdvertAvailable();
    }

    public void ShowVideo()
    {
        Debug.Log(Name + " " + HasVideo());
        Vungle.playAdWithOptions(new Dictionary<string, object>());
    }

    private void OnVideoFinishedHandler(AdFinishedEventArgs ad)
    {
        // Passes whether the view was completed, so a video that is not watched to the end reports
        // false.
        VideoWasViewed.SafeInvoke(ad.IsCompletedView);
    }
}
