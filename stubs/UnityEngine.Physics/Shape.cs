// Geometry helper for the physics stand-in (UnityEngine): a collider's world shape, either an
// oriented box or a swept sphere (a sphere is a segment of zero length), with the ray, overlap and
// push-out tests the Physics stand-in needs.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider's world-space shape: box (C, Q, H) or segment A-B with radius R.
    /// </summary>
    internal struct Shape
    {
        public bool Box;
        public Vector3 C;
        public Quaternion Q;
        public Vector3 H;
        public Vector3 A;
        public Vector3 B;
        public float R;

        public Vector3 Mid => Box ? C : (A + B) * 0.5f;

        public float Extent => Box ? H.magnitude : (A - B).magnitude * 0.5f + R;

        public bool Near(in Shape other) => (Mid - other.Mid).magnitude <= Extent + other.Extent;

        private static Vector3 ToLocal(Quaternion q, Vector3 v) => new Quaternion(-q.x, -q.y, -q.z, q.w) * v;

        public Vector3 OnSegment(Vector3 p)
        {
            Vector3 ab = B - A;
            float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? A : A + ab * Math.Clamp(Vector3.Dot(p - A, ab) / l, 0f, 1f);
        }

        /// <summary>Nearest point of the solid to p (p itself when inside).</summary>
        public Vector3 Closest(Vector3 p)
        {
            if (Box)
            {
                Vector3 l = ToLocal(Q, p - C);
                return C + Q * new Vector3(Math.Clamp(l.x, -H.x, H.x), Math.Clamp(l.y, -H.y, H.y), Math.Clamp(l.z, -H.z, H.z));
            }
            Vector3 s = OnSegment(p);
            Vector3 d = p - s;
            float m = d.magnitude;
            return m <= R ? p : s + d * (R / m);
        }

        /// <summary>Displacement that moves a sphere (p, r) out of this solid; zero when apart.</summary>
        public Vector3 Push(Vector3 p, float r)
        {
            Vector3 d;
            float reach = r;
            if (Box)
            {
                Vector3 l = ToLocal(Q, p - C);
                float dx = H.x - Math.Abs(l.x), dy = H.y - Math.Abs(l.y), dz = H.z - Math.Abs(l.z);
                if (dx >= 0f && dy >= 0f && dz >= 0f)
                {
                    Vector3 n = dy <= dx && dy <= dz ? new Vector3(0f, Sign(l.y) * (dy + r), 0f)
                        : dx <= dz ? new Vector3(Sign(l.x) * (dx + r), 0f, 0f)
                        : new Vector3(0f, 0f, Sign(l.z) * (dz + r));
                    return Q * n;
                }
                d = p - Closest(p);
            }
            else
            {
                d = p - OnSegment(p);
                reach += R;
            }
            float m = d.magnitude;
            if (m >= reach)
            {
                return Vector3.zero;
            }
            return (m > 1e-6f ? d / m : Vector3.up) * (reach - m);
        }

        private static float Sign(float v) => v < 0f ? -1f : 1f;

        /// <summary>
        /// Distance along a ray (unit d) to this solid grown by r: NaN on a miss, negative when the
        /// origin starts inside. n is the surface normal at the hit.
        /// </summary>
        public float Cast(Vector3 o, Vector3 d, float r, out Vector3 n)
        {
            n = -d;
            Vector3 m0 = o - Mid;
            float reach = Extent + r, b0 = Vector3.Dot(m0, d), c0 = Vector3.Dot(m0, m0) - reach * reach;
            if (c0 > 0f && (b0 > 0f || b0 * b0 < c0))
            {
                return float.NaN;
            }
            if (Box)
            {
                Vector3 lo = ToLocal(Q, o - C), ld = ToLocal(Q, d), ln = Vector3.zero;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                if (!Slab(lo.x, ld.x, H.x + r, Vector3.right, ref tMin, ref tMax, ref ln)
                    || !Slab(lo.y, ld.y, H.y + r, Vector3.up, ref tMin, ref tMax, ref ln)
                    || !Slab(lo.z, ld.z, H.z + r, Vector3.forward, ref tMin, ref tMax, ref ln)
                    || tMax < 0f)
                {
                    return float.NaN;
                }
                n = Q * ln;
                return tMin;
            }
            float rr = R + r;
            if ((o - OnSegment(o)).sqrMagnitude <= rr * rr)
            {
                return -1f;
            }
            float best = float.NaN;
            Ball(o, d, A, rr, ref best, ref n);
            Ball(o, d, B, rr, ref best, ref n);
            Vector3 ab = B - A;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, m = o - A;
                Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), disc = qb * qb - qa * (Vector3.Dot(mp, mp) - rr * rr);
                if (qa > 1e-9f && disc >= 0f)
                {
                    float t = (-qb - MathF.Sqrt(disc)) / qa, k = Vector3.Dot(m + d * t, u);
                    if (t >= 0f && k >= 0f && k <= len && !(t >= best))
                    {
                        best = t;
                        n = (o + d * t - A - u * k).normalized;
                    }
                }
            }
            return best;
        }

        private static bool Slab(float o, float d, float h, Vector3 axis, ref float tMin, ref float tMax, ref Vector3 n)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return Math.Abs(o) <= h;
            }
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            if (t1 > tMin)
            {
                tMin = t1;
                n = d > 0f ? -axis : axis;
            }
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        private static void Ball(Vector3 o, Vector3 d, Vector3 c, float r, ref float best, ref Vector3 n)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), disc = b * b - (Vector3.Dot(m, m) - r * r);
            if (disc < 0f)
            {
                return;
            }
            float t = -b - MathF.Sqrt(disc);
            if (t >= 0f && !(t >= best))
            {
                best = t;
                n = (o + d * t - c).normalized;
            }
        }

        /// <summary>Displacement that moves shape a out of shape b; zero when they do not overlap.</summary>
        public static Vector3 Separate(in Shape a, in Shape b)
        {
            if (!a.Box)
            {
                return b.Push(a.Probe(b), a.R);
            }
            if (!b.Box)
            {
                return -a.Push(b.Probe(a), b.R);
            }
            // Two boxes are separated only by testing each box's eight corners against the other
            // and taking the deepest push. Boxes that cross edge to edge, with no corner inside
            // either one, get no push here, whereas Unity's physics does resolve that contact.
            Vector3 push = b.Deepest(a);
            return push.sqrMagnitude > 0f ? push : -a.Deepest(b);
        }

        private Vector3 Probe(in Shape other) => OnSegment(other.Closest(OnSegment(other.Closest(Mid))));

        private Vector3 Deepest(in Shape box)
        {
            Vector3 best = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 k = new Vector3((i & 1) == 0 ? -box.H.x : box.H.x, (i & 2) == 0 ? -box.H.y : box.H.y, (i & 4) == 0 ? -box.H.z : box.H.z);
                Vector3 v = Push(box.C + box.Q * k, 0f);
                if (v.sqrMagnitude > best.sqrMagnitude)
                {
                    best = v;
                }
            }
            return best;
        }
    }
}
