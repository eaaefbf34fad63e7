// Stand-in for Unity's GameObject (UnityEngine): components, active state, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A named node holding components, the first of which is always its Transform. Created at run
    /// time it joins the active scene; with a null scene it is an asset (a prefab part).
    /// </summary>
    public partial class GameObject : Object
    {
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject(string name) : this(Engine.SceneForNewObjects, name)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        /// <summary>
        /// Unity puts every new GameObject into a loaded scene. Here a null scene makes the object
        /// an asset that gets no lifecycle calls until MoveTree puts it into a scene.
        /// </summary>
        internal GameObject(SceneInfo scene, string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.Bind(this);
            Components.Add(_transform);
            Scene = scene;
            Engine.List(this);
        }

        internal List<Component> Components { get; } = new List<Component>();
        internal SceneInfo Scene { get; set; }
        internal bool Listed { get; set; }

        public Transform transform => _transform;
        /// <summary>
        /// Any int is kept. Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted. Unity throws for a tag that is not defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Scene scene => new Scene(Scene);
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy =>
            _activeSelf && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Engine.Refresh(this);
            }
        }

        internal void SetActiveFlag(bool value) => _activeSelf = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (_transform.GetType() != type)
                {
                    var replacement = (Transform)Activator.CreateInstance(type, true);
                    replacement.Bind(this);
                    replacement.TakeOver(_transform);
                    _transform.IsDestroyed = true;
                    Components[0] = _transform = replacement;
                }
                return _transform;
            }
            // As in Unity, required components come first; an abstract one is left to the caller.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Bind(this);
            Components.Add(c);
            Engine.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            Gather(result, false, true, false);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Gather(result, true, includeInactive, true);
            return result.Count > 0 ? result[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Gather(result, true, includeInactive, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = _transform; !(t is null); t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        private bool Gather<T>(List<T> result, bool children, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in Components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    result.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in _transform.Children)
                {
                    if (child.gameObject.Gather(result, true, includeInactive, firstOnly) && firstOnly)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
