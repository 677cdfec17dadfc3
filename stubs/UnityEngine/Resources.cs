// Stand-in for the Unity engine (UnityEngine.Resources, PlayerPrefs): text assets from Resources/<path>.json in the
// build output, other assets as registered through StandIn.Register; PlayerPrefs in memory, written to
// StandIn.PrefsPath as JSON on Save().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only .json files in the build output, returned as TextAssets, and registered assets
            // are found here; Unity loads any asset under a Resources folder.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (File.Exists(file))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return StandIn.assets.TryGetValue(path, out var asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public static class PlayerPrefs
    {
        internal static string path;
        internal static bool loaded;
        static Data data = new Data();

        internal sealed class Data
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Data D
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    data = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path)) : new Data();
                }
                return data;
            }
        }

        internal static void Reset()
        {
            data = new Data();
            loaded = false;
        }

        public static bool HasKey(string key)
        {
            return D.ints.ContainsKey(key) || D.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            D.ints.Remove(key);
            D.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { DeleteKey(key); D.ints[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); D.strings[key] = value; }

        public static string GetString(string key, string defaultValue = "") { return D.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void Save()
        {
            // Nothing is written when no path is set, while Unity writes to its platform storage.
            if (path != null)
            {
                File.WriteAllText(path, JsonSerializer.Serialize(D));
            }
        }
    }
}
