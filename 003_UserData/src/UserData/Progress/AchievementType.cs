namespace UserData.Progress
{
    /// <summary>
    /// Тип достижения
    /// </summary>
    public enum AchievementType
    {
        /// <summary>
        /// Соединение с фб
        /// </summary>
        FbConnect,
        /// <summary>
        /// Покупка 1 устройства
        /// </summary>
        BuyDevice,
        /// <summary>
        /// Обслуживание критика
        /// </summary>
        FirstCritic,
        /// <summary>
        /// Тыкнул шер рецепт в обучении
        /// </summary>
        ShareRecipe,
        /// <summary>
        /// Количество обслуженных змейчиков
        /// </summary>
        Visitors,
        /// <summary>
        /// Сумма потраченана в магазине
        /// </summary>
        SpendMoney,
        /// <summary>
        /// Количество открытых секретных бубльгумок
        /// </summary>
        BubbleGumGambler,
        /// <summary>
        /// Колличество друзей в друзяшках
        /// </summary>
        FriendsCount,
        /// <summary>
        /// Колличество пройденых золотых уровней
        /// </summary>
        GoldLevels,
        /// <summary>
        /// Колличество дней в игре
        /// </summary>
        DaysInGame,
        /// <summary>
        /// Колличество отправленных личей своей бабули
        /// </summary>
        SendLives,
    }
}
