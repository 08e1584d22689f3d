using System.IO;
using Core.Serialization;
using UnityEngine;
using UserData.Settings;

/// <summary>
/// Static owner of the game balance, the counterpart of ProfileWrapper. The balance the server
/// sends is kept in balance.json; without a readable copy there the default balance shipped in
/// Resources is used.
/// </summary>
public static class BalanceWrapper
{
    private const string DefaultResourcePath = "Balance";

    private static Balance s_inst = null;

    /// <summary>
    /// The first read loads the balance, so Inst is usable before the first Reload.
    /// </summary>
    public static Balance Inst
    {
        get
        {
            if (s_inst == null)
            {
                Reload();
            }
            return s_inst;
        }
    }

    private static string FilePath
    {
        get
        {
            return Application.persistentDataPath + "/balance.json";
        }
    }

    /// <summary>
    /// Stores the balance text as the server sent it; Reload reads it.
    /// </summary>
    public static void Save(string balanceJson)
    {
        File.WriteAllText(FilePath, balanceJson);
    }

    public static void Reload()
    {
        Balance balance = null;
        if (File.Exists(FilePath))
        {
            balance = Serializer.Deserialize<Balance>(File.ReadAllText(FilePath));
        }

        if (balance == null)
        {
            balance = Serializer.Deserialize<Balance>(Resources.Load<TextAsset>(DefaultResourcePath).text);
        }

        balance.CashReferences();
        s_inst = balance;
    }
}
