// Stand-in for Unity's PlayerPrefs (UnityEngine): typed values kept in one JSON file at
// Engine.PlayerPrefsPath, read lazily and written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Int and float preferences that outlive the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        /// <summary>
        /// Only int and float values are kept, so there is no string storage as in Unity's
        /// PlayerPrefs.
        /// </summary>
        private static Store _store;
        private static string _loadedPath;

        public static int GetInt(string key, int defaultValue = 0) =>
            Load().Ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Load().Floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(key, s => s.Ints[key] = value);

        public static void SetFloat(string key, float value) => Set(key, s => s.Floats[key] = value);

        public static void Save()
        {
            string path = Engine.PlayerPrefsPath;
            if (_store == null || string.IsNullOrEmpty(path))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_store, _options));
            File.Move(temp, path, true);
        }

        /// <summary>Forgets the values in memory; the next call reads the file again.</summary>
        internal static void Unload()
        {
            _store = null;
            _loadedPath = null;
        }

        private static void Set(string key, Action<Store> write)
        {
            Store s = Load();
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            write(s);
            // Each set writes the file at once, while Unity's PlayerPrefs keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        private static Store Load()
        {
            string path = Engine.PlayerPrefsPath;
            if (_store != null && _loadedPath == path)
            {
                return _store;
            }
            _loadedPath = path;
            _store = new Store();
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    _store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), _options) ?? new Store();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"PlayerPrefs file {path} could not be read: {e.Message}");
            }
            return _store;
        }

        /// <summary>The file's contents: one map per value type.</summary>
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        }
    }
}
