// Stand-in for Unity's serialization rules (UnityEngine): which fields Instantiate copies and
// JsonUtility fills (public or [SerializeField], not [NonSerialized]), with deep copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>The serialized fields of a type and Unity-style copying of their values.</summary>
    internal static class Serialization
    {
        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields of t and its bases whose type Unity serializes.</summary>
        internal static FieldInfo[] Fields(Type t)
        {
            if (_fields.TryGetValue(t, out FieldInfo[] cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(Declared))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            return _fields[t] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            // Every value type passes, including custom structs without [Serializable], which
            // Unity's serializer skips.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // The element check recurses, so arrays of arrays and lists of lists pass here,
                // though Unity does not serialize such nested collections.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            string ns = t.Namespace ?? string.Empty;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
                && !typeof(Delegate).IsAssignableFrom(t)
                && !ns.StartsWith("System") && !ns.StartsWith("R3") && !ns.StartsWith("Cysharp");
        }

        internal static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        /// <summary>Deep copy of a serialized value; Objects in the map become their copies.</summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    // A null field of a serializable class type stays null in the copy, while
                    // Unity's serializer gives such a field a new default instance.
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                case ValueType _:
                    return value;
            }
            if (depth > 8)
            {
                return null;
            }
            Type t = value.GetType();
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return result;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    result.Add(CopyValue(item, map, depth + 1));
                }
                return result;
            }
            object instance = Create(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
