// Small replacement for DOTween's DOTween class, Ease and tween settings (DG.Tweening), written from its callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Easing curves used by src (Robert Penner's formulas).</summary>
    public enum Ease
    {
        /// <summary>
        /// Only six eases are defined in this stub, unlike DOTween, whose Ease enum also has the
        /// Sine, Cubic, Quart, Quint, Expo, Circ, Elastic, Bounce and Flash families and others.
        /// </summary>
        Linear,
        InQuad,
        OutQuad,
        OutCubic,
        InBack,
        OutBack
    }

    /// <summary>Shake direction mode; src uses Full (all axes).</summary>
    public enum ShakeRandomnessMode
    {
        /// <summary>
        /// Only Full is defined here, unlike DOTween, which also offers Harmonic.
        /// </summary>
        Full
    }

    /// <summary>Creates tweens and advances every live tween once a frame in Engine.TweenPhase.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static System.Random _random = new System.Random(0);

        static DOTween()
        {
            Engine.TweenPhase += Update;
            Engine.Resetting += () =>
            {
                _tweens.Clear();
                _random = new System.Random(0);
            };
        }

        /// <summary>
        /// Only float and Color overloads of To exist in this stub, unlike DOTween, which also has
        /// them for int, Vector2, Vector3, Vector4, Quaternion and other types.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Create(null, getter, setter, endValue, duration, LerpFloat);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Tweener.Create(null, getter, setter, endValue, duration, LerpColor);

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills (optionally completing) the live top-level tweens whose target is `target`.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.Active && !tween.Nested && ReferenceEquals(tween.Target, target))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        internal static float LerpFloat(float a, float b, float t) => a + (b - a) * t;

        internal static Color LerpColor(Color a, Color b, float t)
            => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        internal static Vector3 LerpVector(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        /// <summary>A point in the cube [-1, 1]^3 from a generator reseeded on Engine.Reset, so runs repeat.</summary>
        internal static Vector3 RandomOffset()
            => new Vector3((float)_random.NextDouble() * 2f - 1f, (float)_random.NextDouble() * 2f - 1f, (float)_random.NextDouble() * 2f - 1f);

        private static void Update()
        {
            int count = _tweens.Count;
            for (int i = 0; i < count && i < _tweens.Count; i++)
            {
                Tween tween = _tweens[i];
                if (!tween.Active || tween.Nested)
                {
                    continue;
                }
                try
                {
                    if (tween.KillToken.IsCancellationRequested || tween.TargetLost)
                    {
                        tween.Kill(false);
                    }
                    else
                    {
                        tween.Advance(tween.IsIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill(false);
                }
            }
            _tweens.RemoveAll(t => !t.Active || t.Nested);
        }
    }

    /// <summary>Evaluates the easing curves.</summary>
    internal static class EaseCurves
    {
        private const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                default:
                    return t;
            }
        }
    }

    /// <summary>Settings and control of a tween, chained after its creation.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        /// <summary>true: advance by Time.unscaledDeltaTime, so the tween runs while timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.IsIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Kills the tween (without OnComplete) once the GameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.Link = gameObject;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        public static bool IsActive(this Tween t) => t != null && t.Active;
    }
}
