using GameData.Progress;
using UserData.Settings;

namespace UserData.Progress
{
    [System.Serializable]
    public enum LiveType
    {
        /// <summary>
        /// Жизнь добавлена автоматически, по таймеру
        /// </summary>
        Timer,
        /// <summary>
        /// Жизнь добавлена автоматически, при входе в игру
        /// </summary>
        Restore,
        /// <summary>
        /// Жизнь добавлена за продажу объекта [CookieItem, BubbleGumContentType, etc.]
        /// </summary>
        Bought,
        /// <summary>
        /// Жизнь добавлена за дебаг
        /// </summary>
        Debug,
        /// <summary>
        /// Жизнь выпала случайно [RandomBoxConfig]
        /// </summary>
        RandomBox,
        /// <summary>
        /// Жизнь упала за день, по видосу в welcome bonus [WelcomeBonus]
        /// </summary>
        FromEgg,
        /// <summary>
        /// Жизнь добавлена за просмотр видео
        /// </summary>
        Video,
        /// <summary>
        /// Жизнь добавлена за друга
        /// </summary>
        FromFriend,
        /// <summary>
        /// Жизнь упала по трансферу со сторонних услуг (окно оцени игру, подпишись на вк)
        /// </summary>
        Watch
    }
}
