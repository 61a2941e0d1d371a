// Stands in for UnityEngine.PlayerPrefs: ints and strings kept in PlayerPrefs.json in the persistent folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string file;

        static PlayerPrefs() => EngineHost.Resetting += () => store = null;

        // Read again after a reset or when the persistent folder changed.
        private static Store S
        {
            get
            {
                string path = Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");
                if (store == null || file != path)
                {
                    file = path;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);

        public static int GetInt(string key) => S.ints.GetValueOrDefault(key);

        public static string GetString(string key) => S.strings.GetValueOrDefault(key, "");

        /// <summary>
        /// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            S.ints[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(store));
        }

        public static void SetString(string key, string value)
        {
            S.strings[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(store));
        }
    }
}
