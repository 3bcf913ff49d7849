// Stands in for Unity's PlayerPrefs: a key-value store in memory, read on first use from a JSON file in the
// user's folder (~/.config/unity3d/playerprefs.json, or the file named by PLAYERPREFS_FILE) and written back
// by Save and when the process exits.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values;
        static bool dirty;
        static readonly object gate = new object();

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "playerprefs.json") : p;
            }
        }

        static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (dirty) Save(); };
                }
                return values;
            }
        }

        static void Set(string key, JToken value) { lock (gate) { Values[key] = value; dirty = true; } }
        static JToken Get(string key, JTokenType type)
        {
            lock (gate) { JToken v; return Values.TryGetValue(key, out v) && v.Type == type ? v : null; }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        // A key stored with another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0) { JToken v = Get(key, JTokenType.Integer); return v == null ? defaultValue : (int)v; }
        public static string GetString(string key, string defaultValue = "") { JToken v = Get(key, JTokenType.String); return v == null ? defaultValue : (string)v; }
        public static void DeleteAll() { lock (gate) { Values.Clear(); dirty = true; } }

        public static void Save()
        {
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
                dirty = false;
            }
        }
    }
}
