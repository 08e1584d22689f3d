/*
 * Bridges the game to the AppsFlyer attribution plugin. A hidden singleton that is created on
 * first access and persists across scenes sets up the plugin in Init and asks it for conversion
 * data. ConversionDataHandler turns the JSON it receives into a string dictionary with af_ keys,
 * which is exposed as CallbackData. TrackInappPurchase builds a Java HashMap of purchase
 * parameters over raw JNI and sends it as an Android event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Facebook.MiniJSON;

public class AppsFlyerWrapper : MonoBehaviour
{
    private static AppsFlyerWrapper s_instance = null;
    public static AppsFlyerWrapper Instance
    {
        get
        {
            // The first access creates a GameObject that is hidden from the hierarchy and kept
            // across scene loads, so one component serves the whole session.
            if (s_instance == null)
            {
                GameObject go = new GameObject("AppsFlyerWrapper");
                go.hideFlags = HideFlags.HideInHierarchy;
                s_instance = go.AddComponent<AppsFlyerWrapper>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Null until Init or the first conversion callback creates it; this class only adds or
    /// overwrites entries.
    /// </summary>
    public Dictionary<string, string> CallbackData { get; private set; }

    public void Init()
    {
        if (CallbackData == null)
            CallbackData = new Dictionary<string, string>();

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setCustomerUserID(ProfileWrapper.Inst.UniqueUserId);
        // Passes the callback object name and method name given to the plugin for the conversion
        // data request.
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData");
    }

    public void ConversionDataHandler(string convData)
    {
        if (CallbackData == null)
            CallbackData = new Dictionary<string, string>();
        Debug.Log("AppsFlyer convData: " + convData);
        object o = Facebook.MiniJSON.Json.Deserialize(convData);
        IDictionary odict = (IDictionary)o;
        // A null result skips the loop and leaves CallbackData unchanged; a JSON array instead of
        // an object fails the cast and throws.
        if (odict != null)
        foreach (object key in odict.Keys)
        {
            string keyStr = (string)key;
            // This uses Contains, not StartsWith: media_source becomes af_media_source, af_status
            // stays as it is, and is_af_x also stays without the prefix.
            if(!keyStr.Contains("af_"))
                keyStr=keyStr.Insert(0, "af_");
            // Values are formatted with the invariant culture, so 1.5 stays 1.5 on any locale; a
            // repeated key overwrites the earlier value.
            CallbackData[keyStr] = Convert.ToString(odict[key], System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public void TrackInappPurchase(float revenue, string contentType, string contentId, string currency, int parrots)
    {
        try
        {
            // The keys and the event type come from the SDK's own Java constants.
            AndroidJavaClass eventNameObj = new AndroidJavaClass("com.appsflyer.AFInAppEventParameterName");
            string revenueParam = eventNameObj.GetStatic<string>("REVENUE");
            string contentTypeParam = eventNameObj.GetStatic<string>("CONTENT_TYPE");
            string contentIdParam = eventNameObj.GetStatic<string>("CONTENT_ID");
            string currencyParam = eventNameObj.GetStatic<string>("CURRENCY");

            AndroidJavaClass eventValueObj = new AndroidJavaClass("com.appsflyer.AFInAppEventType");
            string eventVal = eventValueObj.GetStatic<string>("PURCHASE");

            using (AndroidJavaObject HashMap = new AndroidJavaObject("java.util.HashMap"))
            {
                // HashMap.put(Object,Object) is looked up once; each pair below reuses this method
                // id and the same args array.
                IntPtr putMethod = AndroidJNIHelper.GetMethodID(HashMap.GetRawClass(), "put",
                    "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

                object[] args = new object[2];
                // Each pair's using blocks release its Java objects right after its put.
                using (AndroidJavaObject revParm = new AndroidJavaObject("java.lang.String", revenueParam))
                using (AndroidJavaObject revParamVal = new AndroidJavaObject("java.lang.Float", revenue))
                {
                    args[0] = revParm;
                    args[1] = revParamVal;
                    AndroidJNI.CallObjectMethod(HashMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
                }

                using (AndroidJavaObject conTypeParm = new AndroidJavaObject("java.lang.String", contentTypeParam))
                using (AndroidJavaObject conTypeParamVal = new AndroidJavaObject("java.lang.String", contentType))
                {
                    args[0] = conTypeParm;
                    args[1] = conTypeParamVal;
                    AndroidJNI.CallObjectMethod(HashMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
                }

                using (AndroidJavaObject conIdParam = new AndroidJavaObject("java.lang.String", contentIdParam))
                using (AndroidJavaObject conIdParamVal = new AndroidJavaObject("java.lang.String", contentId))
                {
                    args[0] = conIdParam;
                    args[1] = conIdParamVal;
                    AndroidJNI.CallObjectMethod(HashMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
                }

                using (AndroidJavaObject currParam = new AndroidJavaObject("java.lang.String", currencyParam))
                using (AndroidJavaObject currParamVal = new AndroidJavaObject("java.lang.String", currency))
                {
                    args[0] = currParam;
                    args[1] = currParamVal;
                    AndroidJNI.CallObjectMethod(HashMap.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
                }
                // The event name is the PURCHASE constant, an underscore and the parrot count, so
                // with 50 parrots it ends in _50.
                AppsFlyer.TrackAndroidEvent(eventVal+"_"+parrots.ToString(), HashMap);
            }
        }
        catch
        {
            // Any exception while building or sending the event is logged and swallowed, so the
            // caller continues.
            Debug.Log("AppsFlyer.trackPurchase: error");
        }
    }
}
