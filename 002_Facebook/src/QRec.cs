/*
 * Pairs a currency type with an amount; both are set only through the constructor.
 */
using UserData;

public class QRec
{
    public QRec()
    {
    }

    public QRec(UserData.Settings.Currency type, int count)
    {
        Type = type;
        Count = count;
    }

    public UserData.Settings.Currency Type { get; private set; }

    public int Count { get; private set; }
}
