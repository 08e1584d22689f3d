// Stands in for the device's local notifications: no notification is scheduled; it knows whether the game is paused.
public class LocalNotificationWrapper
{
    private static readonly LocalNotificationWrapper s_instance = new LocalNotificationWrapper();

    public static LocalNotificationWrapper Instance
    {
        get { return s_instance; }
    }

    public bool Initialized { get; private set; }

    public bool Paused { get; private set; }

    public void Init()
    {
        Initialized = true;
    }

    /// <summary>
    /// A pause is when the game would schedule its notifications, a resume when it would cancel
    /// them.
    /// </summary>
    public void ApplicationPauseHandler(bool paused)
    {
        Paused = paused;
    }
}
