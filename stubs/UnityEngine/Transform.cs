// Stand-in for Unity's Transform (UnityEngine): hierarchy and world/local pose, no rendering.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale relative to the parent, with the world pose derived through
    /// the parents; children in sibling order. Enumerating it yields the children.
    /// </summary>
    public partial class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 _localPosition;
        [SerializeField]
        private Quaternion _localRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 _localScale = Vector3.one;
        private Transform _parent;

        internal List<Transform> Children { get; } = new List<Transform>();

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => Children.Count;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        /// <summary>
        /// Scales are multiplied per axis with parent rotation ignored, so this matches Unity's
        /// lossyScale only when the parents are unrotated or uniformly scaled.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        /// <summary>
        /// These four properties are read-only here, while Unity's eulerAngles, localEulerAngles,
        /// forward and right also have setters.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles => _localRotation.eulerAngles;

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Transform GetChild(int index) => Children[index];

        public void SetAsLastSibling()
        {
            // A root Transform keeps its place here, while in Unity this also moves a root object
            // to the end of its scene's root order.
            if (!(_parent is null))
            {
                _parent.Children.Remove(this);
                _parent.Children.Add(this);
            }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
            {
                return;
            }
            for (Transform t = p; !(t is null); t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent would make a Transform its own ancestor.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            Link(p);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = p is null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            if (!(p is null) && p.gameObject.Scene != gameObject.Scene)
            {
                Engine.MoveTree(gameObject, p.gameObject.Scene);
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.Refresh(gameObject);
            }
        }

        public void SetPositionAndRotation(Vector3 worldPosition, Quaternion worldRotation)
        {
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent is null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent is null ? point : _parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }

        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        /// <summary>Re-links the hierarchy only: no pose change, scene move or lifecycle.</summary>
        internal void Link(Transform p)
        {
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
        }

        /// <summary>Takes the place of the Transform it replaces: pose, parent and children.</summary>
        internal void TakeOver(Transform old)
        {
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            _parent = old._parent;
            if (!(_parent is null))
            {
                _parent.Children[_parent.Children.IndexOf(old)] = this;
            }
            Children.AddRange(old.Children);
            foreach (Transform child in Children)
            {
                child._parent = this;
            }
        }

        private static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
    }
}
