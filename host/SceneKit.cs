// The host's part of Unity's editor: makes scene objects and sets their serialized fields the way
// a scene or prefab file would hold them.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BeachChaos.Host
{
    /// <summary>
    /// Helpers that build GameObjects, add components with their serialized fields, and wire a
    /// component's unset UI and transform references to new child objects, as a wired prefab would.
    /// </summary>
    public static class SceneKit
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A child of a RectTransform gets a RectTransform too, as a UI object would.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, Vector3 localPosition = default)
        {
            var go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Adds a component, sets the given fields by name, then wires what is still unset.
        /// </summary>
        public static T Add<T>(GameObject go, params object[] fieldsAndValues) where T : Component
        {
            var component = go.AddComponent<T>();
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
                Set(component, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            Wire(component);
            return component;
        }

        /// <summary>
        /// Sets a field by name, looking through the base classes. A string given for a field of an
        /// asset type is loaded from Resources; an array given for a List field fills the list, its
        /// strings likewise loaded.
        /// </summary>
        public static void Set(object target, string fieldName, object value)
        {
            var field = FindField(target.GetType(), fieldName)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field {fieldName}");
            field.SetValue(target, Convert(value, field.FieldType));
        }

        private static object Convert(object value, Type type)
        {
            if (value is string path && typeof(Object).IsAssignableFrom(type))
                return Resources.Load(path, type);
            if (value is Array items && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in items)
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            return value;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, InstanceFields | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            return null;
        }

        /// <summary>
        /// Fills each unset serialized field whose type is an engine or UI component, a Transform or
        /// a GameObject: with the component of that type on the same object if there is one, else
        /// with a new child named after the field. Prefabs, the project's own types, assets and
        /// arrays are left to the scene.
        /// </summary>
        public static void Wire(Component component)
        {
            for (var type = component.GetType(); type != null && type.Namespace != null && type.Namespace.StartsWith("BeachChaos"); type = type.BaseType)
            {
                foreach (var field in type.GetFields(InstanceFields | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (field.GetValue(component) is Object existing && existing != null || field.Name.EndsWith("Prefab"))
                        continue;

                    var fieldType = field.FieldType;
                    bool isWireable = fieldType == typeof(GameObject)
                        || typeof(Component).IsAssignableFrom(fieldType) && fieldType.Namespace != null && !fieldType.Namespace.StartsWith("BeachChaos");
                    if (!isWireable)
                        continue;

                    var own = fieldType == typeof(GameObject) || typeof(Transform).IsAssignableFrom(fieldType) ? null : component.GetComponent(fieldType);
                    if (own != null)
                    {
                        field.SetValue(component, own);
                        continue;
                    }

                    var child = Go(ChildName(field.Name), component.transform);
                    object value = fieldType == typeof(GameObject) ? child
                        : typeof(Transform).IsAssignableFrom(fieldType) ? child.transform
                        : child.AddComponent(fieldType);
                    field.SetValue(component, value);
                }
            }
        }

        private static string ChildName(string fieldName)
        {
            var name = fieldName.TrimStart('_');
            return name.Length == 0 ? fieldName : char.ToUpperInvariant(name[0]) + name.Substring(1);
        }
    }
}
