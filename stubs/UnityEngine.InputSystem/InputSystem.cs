// Stand-in for the Input System's static InputSystem class (UnityEngine.InputSystem): holds the
// keyboard and mouse state that the host feeds, and updates the enabled actions once a frame.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Device state fed by the host (not Unity API: SetControl, QueueMouseDelta, QueueScroll).
    /// Engine.InputPhase applies it: mouse delta and scroll queued before a frame hold for that
    /// frame only, then every enabled action is evaluated.
    /// </summary>
    public static class InputSystem
    {
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        private static readonly List<InputAction> _enabled = new List<InputAction>();
        private static Vector2 _pendingDelta;
        private static float _pendingScroll;
        private static Vector2 _delta;
        private static float _scroll;

        static InputSystem()
        {
            Engine.InputPhase += Update;
            Engine.Resetting += Reset;
        }

        /// <summary>Presses or releases a key or button, e.g. "&lt;Keyboard&gt;/w" or "&lt;Mouse&gt;/leftButton".</summary>
        public static void SetControl(string path, bool pressed)
        {
            if (pressed)
            {
                _pressed.Add(Normalize(path));
            }
            else
            {
                _pressed.Remove(Normalize(path));
            }
        }

        public static void QueueMouseDelta(Vector2 delta)
        {
            _pendingDelta = new Vector2(_pendingDelta.x + delta.x, _pendingDelta.y + delta.y);
        }

        public static void QueueScroll(float y)
        {
            _pendingScroll += y;
        }

        internal static void SetEnabled(InputAction action, bool enabled)
        {
            _enabled.Remove(action);
            if (enabled)
            {
                _enabled.Add(action);
            }
        }

        /// <summary>A control's value: a button as (1, 0) or zero, the scroll in x, the delta.</summary>
        internal static Vector2 Read(string path)
        {
            string control = Normalize(path);
            switch (control)
            {
                case "<mouse>/delta":
                    return _delta;
                case "<mouse>/scroll/y":
                    return new Vector2(_scroll, 0f);
                default:
                    return new Vector2(_pressed.Contains(control) ? 1f : 0f, 0f);
            }
        }

        private static string Normalize(string path)
        {
            return path.Trim().ToLowerInvariant();
        }

        private static void Update()
        {
            // As Unity's delta controls do, last frame's delta and scroll go back to zero before
            // this frame's arrive, and the actions see that reset: a second notch is a new one.
            if (_delta.x != 0f || _delta.y != 0f || _scroll != 0f)
            {
                _delta = new Vector2(0f, 0f);
                _scroll = 0f;
                Evaluate();
            }

            _delta = _pendingDelta;
            _scroll = _pendingScroll;
            _pendingDelta = new Vector2(0f, 0f);
            _pendingScroll = 0f;
            Evaluate();
        }

        private static void Evaluate()
        {
            foreach (InputAction action in _enabled.ToArray())
            {
                // A callback earlier in this frame may have disabled it.
                if (action.enabled)
                {
                    action.Evaluate();
                }
            }
        }

        private static void Reset()
        {
            foreach (InputAction action in _enabled.ToArray())
            {
                action.ResetSilently();
            }

            _enabled.Clear();
            _pressed.Clear();
            _pendingDelta = _delta = new Vector2(0f, 0f);
            _pendingScroll = _scroll = 0f;
        }
    }
}
