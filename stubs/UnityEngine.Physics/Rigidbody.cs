// Stand-in for Unity's Rigidbody and RigidbodyInterpolation (UnityEngine): gravity, velocity,
// damping and push-out from solid colliders; no rotation dynamics.
using System;

namespace UnityEngine
{
    /// <summary>How a body's drawn pose is smoothed; kept only.</summary>
    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
    }

    /// <summary>
    /// A body moved by the Physics stand-in's fixed step unless kinematic. Angular velocity is kept
    /// but does not turn the body.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        private const float Gravity = 9.81f;
        private const float MaxSubstepMove = 0.05f;
        private const float GroundFriction = 6f;

        [field: SerializeField]
        public float mass { get; set; } = 1f;

        [field: SerializeField]
        public float linearDamping { get; set; }

        [field: SerializeField]
        public float angularDamping { get; set; } = 0.05f;

        [field: SerializeField]
        public bool isKinematic { get; set; }

        [field: SerializeField]
        public bool freezeRotation { get; set; }

        [field: SerializeField]
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 linearVelocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public Quaternion rotation => transform.rotation;

        /// <summary>Turns the body at once (the stand-in has no interpolation).</summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        internal override void OnEngineAwake() => Physics.Register(this);

        internal override void OnEngineDestroy() => Physics.Unregister(this);

        /// <summary>
        /// One fixed step: gravity and damping, then the move in sub-steps short enough not to tunnel
        /// through a thin ground, each followed by push-out from solid colliders of other bodies.
        /// </summary>
        internal void Simulate(float dt, Collider[] all, Rigidbody[] owners, Shape[] shapes)
        {
            Vector3 v = linearVelocity;
            v.y -= Gravity * dt;
            v *= 1f / (1f + linearDamping * dt);
            Vector3 move = v * dt;
            int steps = Math.Clamp((int)MathF.Ceiling(move.magnitude / MaxSubstepMove), 1, 20);
            bool grounded = false;
            for (int s = 0; s < steps; s++)
            {
                transform.position += move / steps;
                for (int i = 0; i < all.Length; i++)
                {
                    if (!ReferenceEquals(owners[i], this) || all[i].isTrigger)
                    {
                        continue;
                    }
                    Shape own = all[i].GetShape();
                    for (int j = 0; j < all.Length; j++)
                    {
                        if (ReferenceEquals(owners[j], this) || all[j].isTrigger || Physics.Ignored(all[i], all[j]) || !own.Near(shapes[j]))
                        {
                            continue;
                        }
                        Vector3 push = Shape.Separate(own, shapes[j]);
                        if (push.sqrMagnitude <= 0f)
                        {
                            continue;
                        }
                        transform.position += push;
                        own = all[i].GetShape();
                        Vector3 n = push.normalized;
                        v -= n * Math.Min(Vector3.Dot(v, n), 0f);
                        move -= n * Math.Min(Vector3.Dot(move, n), 0f);
                        grounded |= n.y > 0.5f;
                    }
                    shapes[i] = own;
                }
            }
            if (grounded)
            {
                Vector3 flat = new Vector3(v.x, 0f, v.z);
                float slow = GroundFriction * dt;
                flat = flat.magnitude > slow ? flat - flat.normalized * slow : Vector3.zero;
                v = new Vector3(flat.x, v.y, flat.z);
            }
            linearVelocity = v;
        }
    }
}
