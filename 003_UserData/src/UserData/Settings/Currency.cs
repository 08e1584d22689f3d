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
        Dimonds
    }
}
