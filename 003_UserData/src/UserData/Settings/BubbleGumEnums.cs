namespace UserData.Settings
{
    /// <summary>
    /// Тип контента, который может предложить BubbleGum
    /// </summary>
    [System.Serializable]
    public enum BubbleGumContentType
    {
        /// <summary>
        /// Reward kinds a BubbleGum can offer, including lives and attempt bonuses.
        /// </summary>
        Keys,
        Money,
        Life,
        Invulnerability,
        FreeAttempt
    }

    /// <summary>
    /// Тип боустра на вероятность выпадения BubbleGum
    /// </summary>
    public enum BubbleGumChanceCoefType
    {
        Base,
        Perc75,
        Perc50,
        Perc25,
        NotPaid,
        AdAttempt
    }
}
