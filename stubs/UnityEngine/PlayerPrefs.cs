// Stands in for the Unity engine's PlayerPrefs: int and string values by key, kept in a JSON file in Application.persistentDataPath (written on every change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal sealed class Values
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
        }

        internal static Values s_values;

        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");

        static Values Current
        {
            get
            {
                if (s_values == null) s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Values>(File.ReadAllText(FilePath)) : new Values();
                return s_values;
            }
        }

        static void Set<T>(Dictionary<string, T> values, string key, T value)
        {
            Remove(key);
            values[key] = value;
            // Unity keeps changes in memory until Save or quit. This stub rewrites the whole JSON
            // file on every SetInt or SetString.
            Save();
        }

        static void Remove(string key)
        {
            Current.Int.Remove(key);
            Current.String.Remove(key);
        }

        public static void SetInt(string key, int value) { Set(Current.Int, key, value); }
        public static void SetString(string key, string value) { Set(Current.String, key, value); }
        public static string GetString(string key, string defaultValue = "") { string value; return Current.String.TryGetValue(key, out value) ? value : defaultValue; }

        public static void DeleteAll()
        {
            s_values = new Values();
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Current)); }
    }
}
