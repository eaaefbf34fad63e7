// Stand-in for Unity's JsonUtility (UnityEngine): fills serialized fields from JSON by the same
// rules as Instantiate; Object references are written as Resources paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reads JSON into public and [SerializeField] fields: enums by name or number, Vector/Color as
    /// objects, arrays and lists, [Serializable] classes, LayerMask as a number or layer names.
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
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.ValueKind == JsonValueKind.True;
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String
                    ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.String
                    ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
            }
            if (t == typeof(LayerMask) && e.ValueKind != JsonValueKind.Object)
            {
                return (LayerMask)(e.ValueKind == JsonValueKind.Number ? e.GetInt32()
                    : LayerMask.GetMask(e.ValueKind == JsonValueKind.String
                        ? e.GetString().Split(',', StringSplitOptions.TrimEntries)
                        : ReadList(e, typeof(string)).Cast<string>().ToArray()));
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
