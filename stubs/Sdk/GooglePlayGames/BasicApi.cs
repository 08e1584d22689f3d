// Stands in for the Google Play Games plugin's BasicApi: an achievement's values and the status codes of the calls.
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsIncremental { get; set; }

        public int CurrentSteps { get; set; }

        public int TotalSteps { get; set; }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum ResponseStatus
    {
        Success,
        NotAuthorized
    }

    public enum UIStatus
    {
        Valid,
        NotAuthorized
    }
}
