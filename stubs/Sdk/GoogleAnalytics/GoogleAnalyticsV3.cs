// Stands in for Google Analytics for Unity (v3): keeps the logged screen names for tests.
using System.Collections.Generic;

public class GoogleAnalyticsV3
{
    private static readonly GoogleAnalyticsV3 s_instance = new GoogleAnalyticsV3();

    private readonly List<string> m_screens = new List<string>();

    public static GoogleAnalyticsV3 getInstance()
    {
        return s_instance;
    }

    public List<string> Screens
    {
        get { return m_screens; }
    }

    public void LogScreen(string title)
    {
        m_screens.Add(title);
    }
}
