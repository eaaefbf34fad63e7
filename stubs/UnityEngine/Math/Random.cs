// Stand-in for UnityEngine.Random: one seedable System.Random, so runs repeat exactly after InitState.
using System;

namespace UnityEngine
{
    /// <summary>Unity's static random source; seed with InitState for repeatable runs.</summary>
    public static class Random
    {
        private static System.Random _rng = new System.Random(0);

        /// <summary>Restarts the sequence from the given seed.</summary>
        public static void InitState(int seed) => _rng = new System.Random(seed);

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => _rng.Next(0x1000001) / (float)0x1000000;

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max); min if they are equal; (max, min] if max is below min.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? _rng.Next(minInclusive, maxExclusive)
            : minInclusive > maxExclusive ? _rng.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;

        /// <summary>A uniform point inside the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * MathF.PI, r = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
            }
        }

        /// <summary>A uniform point inside the unit sphere.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        /// <summary>A uniformly distributed random rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, a = value * 2f * MathF.PI, b = value * 2f * MathF.PI;
                float s1 = MathF.Sqrt(1f - u1), s2 = MathF.Sqrt(u1);
                return new Quaternion(s1 * MathF.Sin(a), s1 * MathF.Cos(a), s2 * MathF.Sin(b), s2 * MathF.Cos(b));
            }
        }
    }
}
