/*
 * Tells the Android App Indexing API, through JNI, that the user is viewing a recipe given by its
 * title. Init takes the current Unity activity and builds a GoogleApiClient with the AppIndex API
 * added. Start connects that client and starts a view action. Destroy rebuilds the same action
 * from the title, ends it and disconnects. Start and Destroy use s_Client, so Init must run first.
 */
using UnityEngine;

public class AppIndexApiWrapper
{
    /// <summary>
    /// The current activity, passed to the client builder as its context.
    /// </summary>
    static AndroidJavaObject s_playerActivityContext = null;

    private static AndroidJavaObject s_Client;

    public static void Init() 
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            s_playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        AndroidJavaObject Builder = new AndroidJavaObject("com.google.android.gms.common.api.GoogleApiClient$Builder", s_playerActivityContext);
        AndroidJavaClass jc2 = new AndroidJavaClass("com.google.android.gms.appindexing.AppIndex");
        AndroidJavaObject API = jc2.GetStatic<AndroidJavaObject>("API");
        // addApi returns the builder, so the chained result is what gets built into the client
        // kept for Start and Destroy.
        AndroidJavaObject builderWithAdd = Builder.Call<AndroidJavaObject>("addApi", API);
        s_Client = builderWithAdd.Call<AndroidJavaObject>("build");
    }

    public static void Start(string title)
    {
        s_Client.Call("connect");

        AndroidJavaClass actionClass = new AndroidJavaClass("com.google.android.gms.appindexing.Action");
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaClass appIndexClass = new AndroidJavaClass("com.google.android.gms.appindexing.AppIndex");

        string TYPE_VIEW = actionClass.GetStatic<string>("TYPE_VIEW");
        AndroidJavaObject webNotificationUri = uriClass.CallStatic<AndroidJavaObject>("parse", "app://recipes_passion?recipe=" + title);
        AndroidJavaObject appNotificationUri = uriClass.CallStatic<AndroidJavaObject>("parse", "android-app://org.elnotor.puzzle/app/recipes_passion?recipe=" + title);

        // The action carries the view type, the title as its name and both URIs.
        AndroidJavaObject viewAction = actionClass.CallStatic<AndroidJavaObject>("newAction", TYPE_VIEW, title, webNotificationUri, appNotificationUri);

        AndroidJavaObject AppIndexApi = appIndexClass.GetStatic<AndroidJavaObject>("AppIndexApi");
        AppIndexApi.Call<AndroidJavaObject>("start", s_Client, viewAction);
        Debug.Log("AppIndexApiWrapper.InitComplete");
    }

    public static void Destroy(string title)
    {
        AndroidJavaClass actionClass = new AndroidJavaClass("com.google.android.gms.appindexing.Action");
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaClass appIndexClass = new AndroidJavaClass("com.google.android.gms.appindexing.AppIndex");

        string TYPE_VIEW = actionClass.GetStatic<string>("TYPE_VIEW");
        AndroidJavaObject webNotificationUri = uriClass.CallStatic<AndroidJavaObject>("parse", "app://recipes_passion?recipe=" + title);
        AndroidJavaObject appNotificationUri = uriClass.CallStatic<AndroidJavaObject>("parse", "android-app://org.elnotor.puzzle/app/recipes_passion?recipe=" + title);

        // Built the same way as in Start, so end names the same view that start opened.
        AndroidJavaObject viewAction = actionClass.CallStatic<AndroidJavaObject>("newAction", TYPE_VIEW, title, webNotificationUri, appNotificationUri);

        AndroidJavaObject AppIndexApi = appIndexClass.GetStatic<AndroidJavaObject>("AppIndexApi");
        AppIndexApi.Call<AndroidJavaObject>("end", s_Client, viewAction);
        // Disconnect comes after end, so the end call runs while the client is still connected.
        s_Client.Call("disconnect");
        Debug.Log("AppIndexApiWrapper.Destroy");
    }
}
