// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider (UnityEngine):
// simple shapes posed by their transform, registered with the Physics stand-in while awake.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of the collider shapes; the physics world sees it once its GameObject is awake.
    /// </summary>
    public abstract class Collider : Component
    {
        internal readonly HashSet<Collider> IgnoredWith = new HashSet<Collider>(ReferenceEqualityComparer.Instance);

        [field: SerializeField]
        public bool enabled { get; set; } = true;

        [field: SerializeField]
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        internal override void OnEngineAwake() => Physics.Register(this);

        internal override void OnEngineDestroy() => Physics.Unregister(this);

        /// <summary>World shape from the transform, sized by its lossy scale.</summary>
        internal Shape GetShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            return Build(t.position, t.rotation, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal abstract Shape Build(Vector3 position, Quaternion rotation, Vector3 scale);

        internal static Shape Segment(Vector3 a, Vector3 b, float r) => new Shape { A = a, B = b, R = r };
    }

    /// <summary>Oriented box collider.</summary>
    public sealed class BoxCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }

        [field: SerializeField]
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape Build(Vector3 position, Quaternion rotation, Vector3 scale) => new Shape
        {
            Box = true,
            C = position + rotation * Vector3.Scale(center, scale),
            Q = rotation,
            H = Vector3.Scale(new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)), scale) * 0.5f,
        };
    }

    /// <summary>Sphere collider; the radius grows with the largest scale axis.</summary>
    public sealed class SphereCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }

        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        internal override Shape Build(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 c = position + rotation * Vector3.Scale(center, scale);
            return Segment(c, c, radius * Math.Max(scale.x, Math.Max(scale.y, scale.z)));
        }
    }

    /// <summary>Capsule collider along its local Y axis.</summary>
    public sealed class CapsuleCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; }

        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        [field: SerializeField]
        public float height { get; set; } = 2f;

        internal override Shape Build(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 c = position + rotation * Vector3.Scale(center, scale);
            float r = radius * Math.Max(scale.x, scale.z);
            Vector3 half = rotation * Vector3.up * Math.Max(height * scale.y * 0.5f - r, 0f);
            return Segment(c + half, c - half, r);
        }
    }
}
