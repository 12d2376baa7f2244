// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // Kept in memory, loaded lazily from <data>/PlayerPrefs.json, written there by Save() and Application.Quit().
    // Each key has one type (int, float or string); reading it as another type gives the default.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Holds every key in one dictionary read from a JSON file with separate ints, floats and
        /// strings sections, instead of Unity's per-platform store such as the Windows registry;
        /// DropCache makes the next access reread the file.
        /// </summary>
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(StandInSettings.DataDirectory, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null) _values = LoadFile();
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void Save()
        {
            if (_values == null) return;
            Directory.CreateDirectory(StandInSettings.DataDirectory);
            using (FileStream stream = File.Create(FilePath))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                WriteSection<int>(w, "ints", (k, v) => w.WriteNumber(k, v));
                WriteSection<float>(w, "floats", (k, v) => w.WriteNumber(k, v));
                WriteSection<string>(w, "strings", (k, v) => w.WriteString(k, v));
                w.WriteEndObject();
            }
        }

        private static void WriteSection<T>(Utf8JsonWriter w, string name, System.Action<string, T> write)
        {
            w.WriteStartObject(name);
            foreach (KeyValuePair<string, object> pair in _values)
                if (pair.Value is T) write(pair.Key, (T)pair.Value);
            w.WriteEndObject();
        }

        private static Dictionary<string, object> LoadFile()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    JsonElement section;
                    if (doc.RootElement.TryGetProperty("ints", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetInt32();
                    if (doc.RootElement.TryGetProperty("floats", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetSingle();
                    if (doc.RootElement.TryGetProperty("strings", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetString();
                }
            }
            catch (System.Exception e)
            {
                // An unreadable file only produces a warning, and keys parsed before the failure
                // stay loaded.
                Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
            }
            return values;
        }

        internal static void DropCache() { _values = null; }
    }
}
