// Stand-in for Unity's PlayerPrefs: int, float and string values by key, kept in PlayerPrefs.json of the persistent data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                    _values = Read();
                return _values;
            }
        }

        private static Dictionary<string, object> Read()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
                return values;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                {
                    JsonElement value = entry.Value.GetProperty("v");
                    switch (entry.Value.GetProperty("t").GetString())
                    {
                        case "int": values[entry.Name] = value.GetInt32(); break;
                        case "float": values[entry.Name] = value.GetSingle(); break;
                        default: values[entry.Name] = value.GetString(); break;
                    }
                }
            }
            return values;
        }

        public static void Save()
        {
            if (_values == null)
                return;
            Dictionary<string, object> doc = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                doc[pair.Key] = new Dictionary<string, object> { { "t", type }, { "v", pair.Value } };
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(doc));
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }
    }
}
