// Stand-in for Unity's Physics, Ray, RaycastHit and QueryTriggerInteraction (UnityEngine): queries
// against the live colliders and a small world step (gravity, velocity, push-out, trigger enter).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Whether a query hits trigger colliders; UseGlobal hits them.</summary>
    public enum QueryTriggerInteraction
    {
        /// <summary>
        /// This stub lacks Unity's Collide value, and UseGlobal always hits triggers here, whereas
        /// in Unity it follows Physics.queriesHitTriggers.
        /// </summary>
        UseGlobal,
        Ignore,
    }

    /// <summary>A ray with a normalized direction.</summary>
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        /// <summary>
        /// Unlike Unity's Ray, whose origin and direction can both be set, this stub's are
        /// read-only after construction.
        /// </summary>
        public Vector3 origin { get; }

        public Vector3 direction { get; }
    }

    /// <summary>One hit of a ray or sphere cast.</summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; internal set; }
    }

    /// <summary>
    /// Scene queries and the fixed step: each PhysicsPhase moves non-kinematic bodies by gravity and
    /// velocity, pushes them out of solid colliders and sends OnTriggerEnter for new trigger overlaps.
    /// </summary>
    public static class Physics
    {
        private const int DefaultRaycastLayers = ~4;
        private static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        private static HashSet<(Collider, Collider)> _touching = NewPairSet();

        static Physics()
        {
            Engine.PhysicsPhase += Step;
            Engine.Resetting += () =>
            {
                _colliders.Clear();
                _bodies.Clear();
                _touching.Clear();
            };
        }

        internal static void Register(Collider c) => _colliders.Add(c);

        internal static void Register(Rigidbody body) => _bodies.Add(body);

        internal static void Unregister(Collider c)
        {
            _colliders.Remove(c);
            foreach (Collider other in c.IgnoredWith)
            {
                other.IgnoredWith.Remove(c);
            }
        }

        internal static void Unregister(Rigidbody body) => _bodies.Remove(body);

        /// <summary>
        /// Unlike Unity, where a pair's ignore state is lost once either collider is deactivated,
        /// this stub keeps it until one of the two colliders is destroyed.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                collider1.IgnoredWith.Add(collider2);
                collider2.IgnoredWith.Add(collider1);
            }
            else
            {
                collider1.IgnoredWith.Remove(collider2);
                collider2.IgnoredWith.Remove(collider1);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Colliders the sphere overlaps at the start come back with point zero and distance 0, as in Unity.</summary>
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (Collider c in _colliders)
            {
                if (count == results.Length || !Accepts(c, layerMask, queryTriggerInteraction))
                {
                    continue;
                }
                float t = c.GetShape().Cast(ray.origin, ray.direction, radius, out Vector3 n);
                if (t < 0f)
                {
                    results[count++] = new RaycastHit { normal = -ray.direction, collider = c };
                }
                else if (t <= maxDistance)
                {
                    results[count++] = new RaycastHit { point = ray.origin + ray.direction * t - n * radius, normal = n, distance = t, collider = c };
                }
            }
            return count;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (Collider c in _colliders)
            {
                if (count < results.Length && Accepts(c, layerMask, queryTriggerInteraction) && Overlaps(c, position, radius))
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => _colliders.Exists(c => Accepts(c, layerMask, queryTriggerInteraction) && Overlaps(c, position, radius));

        private static bool Overlaps(Collider c, Vector3 p, float r) => (c.GetShape().Closest(p) - p).sqrMagnitude <= r * r;

        private static bool Accepts(Collider c, int mask, QueryTriggerInteraction q)
            => (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore) && c.Live;

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in _colliders)
            {
                if (!Accepts(c, mask, q))
                {
                    continue;
                }
                float t = c.GetShape().Cast(origin, d, radius, out Vector3 n);
                if (t >= 0f && t <= best)
                {
                    best = t;
                    hit = new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c };
                }
            }
            return hit.collider != null;
        }

        internal static bool Ignored(Collider a, Collider b) => a.IgnoredWith.Contains(b);

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Collider[] all = _colliders.FindAll(c => c.Live).ToArray();
            Rigidbody[] owners = Array.ConvertAll(all, c => c.attachedRigidbody);
            Shape[] shapes = Array.ConvertAll(all, c => c.GetShape());
            foreach (Rigidbody body in _bodies.ToArray())
            {
                if (body != null && !body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    body.Simulate(dt, all, owners, shapes);
                }
            }
            HashSet<(Collider, Collider)> now = NewPairSet();
            for (int i = 0; i < all.Length; i++)
            {
                if (owners[i] is null)
                {
                    continue;
                }
                for (int j = 0; j < all.Length; j++)
                {
                    // Pairs of two bodies are seen twice; j < i drops the second sighting.
                    if ((all[i].isTrigger || all[j].isTrigger) && (owners[j] is null || j > i && !ReferenceEquals(owners[i], owners[j]))
                        && !Ignored(all[i], all[j]) && shapes[i].Near(shapes[j]) && Shape.Separate(shapes[i], shapes[j]).sqrMagnitude > 0f)
                    {
                        now.Add((all[i], all[j]));
                    }
                }
            }
            HashSet<(Collider, Collider)> before = _touching;
            _touching = now;
            // Only OnTriggerEnter is sent, to both colliders of a pair that is new this step;
            // unlike Unity, this stub sends no OnTriggerStay, OnTriggerExit or OnCollision
            // messages.
            foreach ((Collider a, Collider b) in now)
            {
                if (!before.Contains((a, b)))
                {
                    SendTriggerEnter(a, b);
                    SendTriggerEnter(b, a);
                }
            }
        }

        private static void SendTriggerEnter(Collider self, Collider other)
        {
            if (self != null && other != null)
            {
                Engine.SendMessage(self.gameObject, "OnTriggerEnter", other);
            }
        }

        private static HashSet<(Collider, Collider)> NewPairSet() => new HashSet<(Collider, Collider)>(new PairComparer());

        /// <summary>Unordered pair of colliders compared by reference.</summary>
        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
                => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2)
                || ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1);

            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
    }
}
