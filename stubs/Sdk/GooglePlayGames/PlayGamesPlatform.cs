// Stands in for the Google Play Games plugin: nobody ever signs in; achievement reports are refused.
namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Events;

    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

        private readonly EventsClient m_events = new EventsClient();

        public static PlayGamesPlatform Instance
        {
            get { return s_instance; }
        }

        public EventsClient Events
        {
            get { return m_events; }
        }

        /// <summary>
        /// There is no Play Games service here: the sign-in always fails.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public string GetUserId()
        {
            return string.Empty;
        }

        /// <summary>
        /// Achievements are known only to a signed-in player, so this is null.
        /// </summary>
        public Achievement GetAchievement(string achievementId)
        {
            return null;
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void SignOut()
        {
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            if (callback != null)
                callback(UIStatus.NotAuthorized);
        }
    }
}
