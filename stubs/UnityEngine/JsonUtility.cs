// Stand-in for Unity's JsonUtility (UnityEngine): fills serialized fields from JSON by the same
// rules as Instantiate; Object references are written as Resources paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reads JSON into public and [SerializeField] fields: enums by name, Vector/Color as objects,
    /// arrays and lists, [Serializable] classes, LayerMask as a number.
    /// A key matches a field by its name, or ignoring a leading "_" / "m_" and case.
    /// </summary>
    internal static class JsonUtility
    {
        internal static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo f in Serialization.Fields(target.GetType()))
            {
                if (Find(json, f.Name, out JsonElement value))
                {
                    f.SetValue(target, Read(value, f.FieldType));
                }
            }
        }

        private static bool Find(JsonElement json, string field, out JsonElement value)
        {
            if (json.TryGetProperty(field, out value))
            {
                return true;
            }
            // Unity's JsonUtility matches a key only to the exact field name; this stub falls back
            // to matching with case ignored and a leading "_" or "m_" dropped, and it compares an
            // auto-property's backing field by the property's name.
            string bare = Bare(field);
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (string.Equals(Bare(p.Name), bare, StringComparison.OrdinalIgnoreCase))
                {
                    value = p.Value;
                    return true;
                }
            }
            return false;
        }

        private static string Bare(string name)
        {
            if (name.StartsWith("<") && name.Contains(">k__BackingField"))
            {
                name = name.Substring(1, name.IndexOf('>') - 1);
            }
            return name.StartsWith("m_") ? name.Substring(2) : name.TrimStart('_');
        }

        private static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return e.GetString();
            }
            if (t == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (t.IsEnum)
            {
                // Unity's JsonUtility stores and reads enums as integer values; this stub expects
                // the enum's name as a JSON string, case ignored.
                return Enum.Parse(t, e.GetString(), true);
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Resources.Load(e.GetString(), t);
            }
            if (t == typeof(LayerMask))
            {
                return (LayerMask)e.GetInt32();
            }
            if (t.IsArray)
            {
                IList items = ReadList(e, t.GetElementType());
                Array array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in ReadList(e, t.GetGenericArguments()[0]))
                {
                    list.Add(item);
                }
                return list;
            }
            object instance = Serialization.Create(t);
            Fill(instance, e);
            return instance;
        }

        private static List<object> ReadList(JsonElement e, Type elementType)
        {
            var items = new List<object>();
            if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in e.EnumerateArray())
                {
                    items.Add(Read(item, elementType));
                }
            }
            return items;
        }
    }
}
