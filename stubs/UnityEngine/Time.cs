// Stand-in for Unity's Time (UnityEngine): game time advanced by Engine.Step, one 1/60 s frame at a time.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Scaled and unscaled frame time; inside FixedUpdate, time and deltaTime are the fixed-step values.
    /// </summary>
    public static class Time
    {
        private static double _time;
        private static double _fixedTime;
        private static double _accumulator;
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _timeScale = 1f;

        internal static bool InFixedStep { get; set; }

        public static float time => InFixedStep ? (float)_fixedTime : (float)_time;
        public static double timeAsDouble => InFixedStep ? _fixedTime : _time;
        public static float deltaTime => InFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        /// <summary>
        /// This value is read-only here and follows the engine frame time, while Unity lets code
        /// set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void BeginFrame(float dt)
        {
            _unscaledDeltaTime = dt;
            _deltaTime = dt * _timeScale;
            _time += _deltaTime;
            _accumulator += _deltaTime;
        }

        internal static bool NextFixedStep()
        {
            if (_accumulator + 1e-6 < fixedDeltaTime)
            {
                return false;
            }
            _accumulator -= fixedDeltaTime;
            _fixedTime += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            _time = _fixedTime = _accumulator = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _timeScale = 1f;
            InFixedStep = false;
        }
    }
}
