/*
 * A thin static bridge to the Appsee Java class: each method calls the static Java method of the
 * same name, passing its argument where it has one.
 */
using UnityEngine;

public class AppSeeWrapper
{
    /// <summary>
    /// Created when the class is first used and shared by every call.
    /// </summary>
    private static AndroidJavaClass s_appSee = new AndroidJavaClass("com.appsee.Appsee");

    public static void Start(string key)
    {
        Debug.Log("AppSee.Init");
        s_appSee.CallStatic("start", key);
        Debug.Log("AppSee.AfterInit");
    }

    public static void Stop()
    {
        s_appSee.CallStatic("stop");
    }

    public static void StartScreen(string name)
    {
        s_appSee.CallStatic("startScreen", name);
    }

    public static void AddEvent(string name)
    {
        s_appSee.CallStatic("addEvent", name);
    }

    public static void StopAndUpload()
    {
        Debug.Log("AppSee.StopAndUpload");
        s_appSee.CallStatic("stopAndUpload");
    }

    public static void Pause()
    {
        s_appSee.CallStatic("pause");
    }

    public static void Resume()
    {
        s_appSee.CallStatic("resume");
    }
}
