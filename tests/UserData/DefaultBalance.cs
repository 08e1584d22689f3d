/*
 * Finds the balance JSON by walking up from the test run's base directory, deserializes it into a
 * Balance and calls CashReferences on it, and loads a Profile from a JSON string against a given
 * balance.
 */
using System;
using System.IO;
using System.Text;
using Core.Serialization;
using GameData.Progress;
using UserData.Settings;

namespace Tests.UserData
{
    /// <summary>
    /// The default balance shipped with the game (002_Facebook/Resources/Balance.json), found by
    /// walking up from the test assembly to the repo root, and profile load/save helpers.
    /// </summary>
    public static class DefaultBalance
    {
        public const string RelativePath = "002_Facebook/Resources/Balance.json";

        public static string Json()
        {
            // Each pass checks the relative path under one directory, then moves to its parent, so
            // the nearest ancestor holding the file wins; the loop ends after the root, whose
            // Parent is null.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, RelativePath);
                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }
            }
            // Reached only when no ancestor holds the file.
            throw new FileNotFoundException(RelativePath);
        }

        public static Balance Load()
        {
            var balance = Serializer.Deserialize<Balance>(Json());
            balance.CashReferences();
            return balance;
        }

        public static Profile Reload(string json, Balance balance, bool createNewIfNot = false)
        {
            // The string is encoded as UTF-8 into memory so Profile.Load can read it through a
            // StreamReader.
            using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(json))))
            {
                return Profile.Load(reader, balance, null, createNewIfNot);
            }
        }
    }
}
