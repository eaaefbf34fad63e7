// Stand-in for Unity's Resources (UnityEngine): assets read from <Engine.ResourcesPath>/<path>.json,
// prefabs from Engine.RegisterPrefab, blank placeholders for art with no json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path, once per path. A json may name a derived asset type with "$type".
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>A placeholder named after the file, kept as if at "builtin/NAME".</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object =>
            Load<T>("builtin/" + Path.GetFileNameWithoutExtension(path));

        internal static void ClearCache() => _cache.Clear();

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.FindPrefab(path);
                return type == typeof(GameObject) || prefab is null ? prefab : prefab.GetComponent(type);
            }
            if (_cache.TryGetValue(path, out Object cached) && type.IsInstanceOfType(cached))
            {
                return cached;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = Path.Combine(Engine.ResourcesPath ?? string.Empty, path + ".json");
            if (File.Exists(file))
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                Type actual = type;
                if (doc.RootElement.TryGetProperty("$type", out JsonElement typeName))
                {
                    actual = FindType(typeName.GetString());
                }
                if (actual is null || !type.IsAssignableFrom(actual) || actual.IsAbstract)
                {
                    Debug.LogError($"Resources: {file} does not hold a {type.Name}.");
                    return null;
                }
                Object asset = (Object)Serialization.Create(actual);
                asset.name = name;
                _cache[path] = asset;
                JsonUtility.Fill(asset, doc.RootElement);
                return asset;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            // With no json, any other concrete type gets a new blank instance named after the path
            // and cached, while Unity's Resources.Load returns null for a path with no asset.
            Object placeholder = (Object)Serialization.Create(type);
            placeholder.name = name;
            return _cache[path] = placeholder;
        }

        private static Type FindType(string name)
        {
            Type found = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if (t.FullName == name)
                    {
                        return t;
                    }
                    found ??= t.Name == name && typeof(Object).IsAssignableFrom(t) ? t : null;
                }
            }
            return found;
        }
    }
}
