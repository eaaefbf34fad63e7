// Stand-in for Unity's Object (UnityEngine): names, ids, destroyed-as-null, Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Sort order of Object.FindObjectsByType.</summary>
    public enum FindObjectsSortMode
    {
        None
    }

    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public partial class Object
    {
        private static int _nextId;
        private readonly int _instanceId = ++_nextId;
        private string _name = string.Empty;

        public string name
        {
            get => NameCore;
            set => NameCore = value;
        }

        internal virtual string NameCore
        {
            get => _name;
            set => _name = value;
        }

        internal bool IsDestroyed { get; set; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsDestroyed;

        public override int GetHashCode() => _instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Clone(original, parent, false, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, (position, rotation));

        public static void Destroy(Object obj, float t = 0f) => Engine.DestroyLater(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null) && Engine.IsLive(go))
            {
                // Unity's DontDestroyOnLoad acts only on a root GameObject, or a component on one,
                // and warns otherwise; this stub instead moves the whole tree that holds the
                // target, root included.
                Engine.MoveTree(go.transform.root.gameObject, Engine.DontDestroyScene);
            }
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.AllComponents<T>(false).ToArray();

        /// <summary>
        /// Copies the hierarchy (or ScriptableObject) with its serialized fields; references into
        /// the copied hierarchy point at the copies. The copy joins the parent's or the active scene.
        /// </summary>
        private static T Clone<T>(T original, Transform parent, bool worldPositionStays,
            (Vector3 pos, Quaternion rot)? pose) where T : Object
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Serialization.Create(original.GetType());
                Serialization.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    Serialization.CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            t.Link(parent);
            if (pose.HasValue)
            {
                t.SetPositionAndRotation(pose.Value.pos, pose.Value.rot);
            }
            else if (worldPositionStays)
            {
                t.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            }
            Engine.MoveTree(clone, parent is null ? Engine.SceneForNewObjects : parent.gameObject.Scene);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(null, source.name);
            copy.SetActiveFlag(source.activeSelf);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.Components)
            {
                map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }
    }
}
