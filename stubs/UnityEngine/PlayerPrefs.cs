// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not available here): ints, floats and strings kept in
// playerprefs.json under Application.persistentDataPath, read when first needed and written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store s_store;
        static string s_file;

        /// <summary>
        /// Unity keeps PlayerPrefs in the registry on Windows and in a plist on macOS, not in a
        /// JSON file.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Store Data
        {
            get
            {
                // Loaded again when the player or a test points persistentDataPath elsewhere.
                if (s_store != null && s_file == FilePath) return s_store;
                s_file = FilePath;
                s_store = File.Exists(s_file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(s_file)) : new Store();
                return s_store;
            }
        }

        public static void Save()
        {
            if (s_store == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_file)));
            File.WriteAllText(s_file, JsonSerializer.Serialize(s_store));
        }

        static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            var d = Data;
            d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
            into[key] = value;
            // Unity writes to disk only on Save or when the application quits.
            Save();
        }
        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key)
        {
            var d = Data;
            if (d.ints.Remove(key) | d.floats.Remove(key) | d.strings.Remove(key)) Save();
        }
        public static void DeleteAll() { var d = Data; d.ints.Clear(); d.floats.Clear(); d.strings.Clear(); Save(); }
    }
}
