// Small replacement for DOTween's Tween, Tweener and Sequence (DG.Tweening), written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Callback of a tween event (OnComplete).</summary>
    public delegate void TweenCallback();

    /// <summary>Reads the current value of a tweened property.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes a tweened property.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A running animation. It plays from creation, advances each Engine.TweenPhase by Time.deltaTime (unscaled with
    /// SetUpdate(true)), and at its duration fires OnComplete and is killed.
    /// </summary>
    public abstract class Tween
    {
        internal object Target;
        internal GameObject Link;
        internal bool Active = true;
        internal bool Nested;
        internal bool IsIndependentUpdate;
        internal Ease EaseType = Ease.OutQuad;
        internal float Duration;
        internal TweenCallback OnCompleteCallback;
        internal Action Killed;
        internal CancellationToken KillToken;
        private double _elapsed;

        /// <summary>True when a target or the linked GameObject has been destroyed.</summary>
        internal virtual bool TargetLost => (Target is UnityEngine.Object target && target == null)
            || ((object)Link != null && Link == null);

        /// <summary>Shows the state at `time` seconds after the start (0..Duration).</summary>
        internal abstract void Goto(float time);

        internal void Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            if (_elapsed + 1e-5 < Duration)
            {
                Goto((float)_elapsed);
                return;
            }
            Goto(Duration);
            OnCompleteCallback?.Invoke();
            Kill(false);
        }

        internal void Kill(bool complete)
        {
            if (!Active)
            {
                return;
            }
            if (complete)
            {
                Goto(Duration);
                OnCompleteCallback?.Invoke();
            }
            Active = false;
            Killed?.Invoke();
        }
    }

    /// <summary>A tween of one property from its value at the first update to an end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Action _capture;
        private readonly Action<float> _apply;
        private bool _started;

        /// <param name="capture">reads the start value at the first update</param>
        /// <param name="apply">sets the property for an eased progress (0 start, 1 end)</param>
        internal Tweener(object target, float duration, Action capture, Action<float> apply)
        {
            Target = target;
            Duration = duration;
            _capture = capture;
            _apply = apply;
        }

        internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            T start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = getter(), e => setter(lerp(start, endValue, e))));
        }

        internal override void Goto(float time)
        {
            if (!_started)
            {
                _started = true;
                _capture();
            }
            _apply(EaseCurves.Evaluate(EaseType, time + 1e-5f >= Duration ? 1f : time / Duration));
        }
    }

    /// <summary>Tweens placed on one timeline (Append after, Join alongside the last placed one).</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float Start, Tween Tween)> _items = new List<(float Start, Tween Tween)>();
        private float _lastStart;

        internal override bool TargetLost
        {
            get
            {
                foreach ((float _, Tween tween) in _items)
                {
                    if (tween.TargetLost)
                    {
                        return true;
                    }
                }
                return base.TargetLost;
            }
        }

        public Sequence Append(Tween t) => Place(Duration, t);

        public Sequence Join(Tween t) => Place(_lastStart, t);

        internal override void Goto(float time)
        {
            foreach ((float start, Tween tween) in _items)
            {
                if (time < start || !tween.Active)
                {
                    continue;
                }
                if (time - start + 1e-5f < tween.Duration)
                {
                    tween.Goto(time - start);
                }
                else
                {
                    tween.Goto(tween.Duration);
                    tween.OnCompleteCallback?.Invoke();
                    tween.Kill(false);
                }
            }
        }

        private Sequence Place(float start, Tween tween)
        {
            tween.Nested = true;
            _lastStart = start;
            _items.Add((start, tween));
            Duration = Math.Max(Duration, start + tween.Duration);
            Killed += () => tween.Kill(false);
            return this;
        }
    }
}
