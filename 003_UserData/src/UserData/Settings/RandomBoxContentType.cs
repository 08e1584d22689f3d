/*
 * Serializable kinds of content a random box can hold: keys, money or life.
 */
namespace UserData.Settings
{
    [System.Serializable]
    public enum RandomBoxContentType
    {
        Keys,
        Money,
        Life
    }
}
