// Stands in for UnityEngine.PlayerPrefs: ints and strings by key, kept in a JSON file in the
// persistent folder (EngineHost.PersistentDataPath) from run to run. Every Set writes the file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;
        private static bool loaded;

        static PlayerPrefs()
        {
            EngineHost.Resetting += () =>
            {
                loaded = false;
                values.Clear();
            };
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static string GetString(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : "";
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Write();
        }

        private static string FilePath
        {
            get
            {
                string dir = EngineHost.PersistentDataPath;
                return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
            }
        }

        /// <summary>The cached values, (re)read from the file when the persistent folder changed or after a reset.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (!loaded || path != loadedFrom)
                {
                    Read(path);
                }
                return values;
            }
        }

        private static void Read(string path)
        {
            values.Clear();
            loadedFrom = path;
            loaded = true;
            if (path == null || !File.Exists(path))
            {
                return;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                {
                    JsonElement section;
                    if (doc.RootElement.TryGetProperty("ints", out section))
                    {
                        foreach (JsonProperty p in section.EnumerateObject())
                        {
                            values[p.Name] = p.Value.GetInt32();
                        }
                    }
                    if (doc.RootElement.TryGetProperty("strings", out section))
                    {
                        foreach (JsonProperty p in section.EnumerateObject())
                        {
                            values[p.Name] = p.Value.GetString();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }

        private static void Write()
        {
            string path = FilePath;
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp";
            using (FileStream fs = new FileStream(temp, FileMode.Create))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                w.WriteStartObject("ints");
                foreach (KeyValuePair<string, object> kv in values)
                {
                    if (kv.Value is int)
                    {
                        w.WriteNumber(kv.Key, (int)kv.Value);
                    }
                }
                w.WriteEndObject();
                w.WriteStartObject("strings");
                foreach (KeyValuePair<string, object> kv in values)
                {
                    if (kv.Value is string)
                    {
                        w.WriteString(kv.Key, (string)kv.Value);
                    }
                }
                w.WriteEndObject();
                w.WriteEndObject();
            }
            File.Move(temp, path, true);
        }
    }
}
