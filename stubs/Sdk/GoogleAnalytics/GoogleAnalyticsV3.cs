// Stands in for Google Analytics for Unity (v3): a logged screen goes nowhere.
public class GoogleAnalyticsV3
{
    private static readonly GoogleAnalyticsV3 s_instance = new GoogleAnalyticsV3();

    public static GoogleAnalyticsV3 getInstance()
    {
        return s_instance;
    }

    public void LogScreen(string title)
    {
    }
}
