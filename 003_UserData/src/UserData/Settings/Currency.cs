namespace UserData.Settings
{
    /// <summary>
    /// Тип валюты
    /// </summary>
    [System.Serializable]
    public enum Currency
    {
        Coins,
        Keys,
        Dimonds,
        /// <summary>
        /// The café exchange trades coins for energy and back.
        /// </summary>
        Energy
    }
}
