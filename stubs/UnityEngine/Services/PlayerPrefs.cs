// Stand-in for Unity's PlayerPrefs: a key/value store written to <persistentDataPath>/playerprefs.json
// by Save() and when the application quits (Engine.Quit), as Unity does; reloaded when
// persistentDataPath changes.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Store
        {
            get
            {
                if (loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    values.Clear();
                    if (File.Exists(FilePath))
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer) values[p.Name] = (int)p.Value;
                            else if (p.Value.Type == JTokenType.Float) values[p.Name] = (float)p.Value;
                            else values[p.Name] = (string)p.Value;
                        }
                    }
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Store[key] = value;
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static bool HasKey(string key) { return Store.ContainsKey(key); }

        /// <summary>Every key and value, for printing.</summary>
        public static IEnumerable<KeyValuePair<string, object>> All { get { return Store; } }

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Store) o[kv.Key] = JToken.FromObject(kv.Value);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
        }
    }
}
