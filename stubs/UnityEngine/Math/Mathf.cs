// Stand-in for Unity's Mathf (UnityEngine): the float helpers src uses, with Unity's semantics.
using System;

namespace UnityEngine
{
    /// <summary>Float math helpers, as in Unity.</summary>
    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Log10(float f) => MathF.Log10(f);
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        /// <summary>Rounds to the nearest int, halves to even (as Unity does).</summary>
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        /// <summary>Interpolates with t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>Unity's SmoothStep: eases from `from` to `to` as t goes 0..1 (clamped).</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        /// <summary>Smooth deterministic 2D gradient noise in [0, 1].</summary>
        public static float PerlinNoise(float x, float y)
        {
            int ix = (int)MathF.Floor(x), iy = (int)MathF.Floor(y);
            float fx = x - ix, fy = y - iy;
            float u = fx * fx * fx * (fx * (fx * 6f - 15f) + 10f), v = fy * fy * fy * (fy * (fy * 6f - 15f) + 10f);
            float a = Grad(ix, iy, fx, fy), b = Grad(ix + 1, iy, fx - 1f, fy);
            float c = Grad(ix, iy + 1, fx, fy - 1f), d = Grad(ix + 1, iy + 1, fx - 1f, fy - 1f);
            float n = a + (b - a) * u + (c + (d - c) * u - a - (b - a) * u) * v;
            return Clamp01(0.5f + n * 0.7071f);
        }

        private static float Grad(int ix, int iy, float dx, float dy)
        {
            uint h = unchecked((uint)ix * 374761393u + (uint)iy * 668265263u);
            h = unchecked((h ^ (h >> 13)) * 1274126177u);
            float angle = (h ^ (h >> 16)) * (2f * MathF.PI / 4294967296f);
            return MathF.Cos(angle) * dx + MathF.Sin(angle) * dy;
        }
    }
}
