// Stands in for the device's local notifications: no notification is scheduled; the pauses and resumes it is told of are kept for tests.
using System.Collections.Generic;

public class LocalNotificationWrapper
{
    private static readonly LocalNotificationWrapper s_instance = new LocalNotificationWrapper();

    private readonly List<bool> m_pauses = new List<bool>();

    public static LocalNotificationWrapper Instance
    {
        get { return s_instance; }
    }

    public bool Initialized { get; private set; }

    public bool Paused { get; private set; }

    /// <summary>
    /// Every ApplicationPauseHandler call: true for a pause, false for a resume.
    /// </summary>
    public List<bool> Pauses
    {
        get { return m_pauses; }
    }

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
        m_pauses.Add(paused);
    }
}
