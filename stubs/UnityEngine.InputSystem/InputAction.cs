// Stand-in for the Input System's InputAction (UnityEngine.InputSystem): bindings to keyboard and
// mouse controls, the started/performed/canceled callbacks and ReadValue.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>Value actions perform again when their value changes; Button actions do not.</summary>
    public enum InputActionType
    {
        Value,
        Button
    }

    /// <summary>
    /// An action reads the control of its binding and of each 2D composite (which sums its pressed
    /// parts and is normalized) and takes the strongest. It starts and performs when it leaves zero, cancels when
    /// it returns to zero or is disabled, and a non-Button action performs again when its value
    /// changes in between.
    /// </summary>
    public class InputAction : IDisposable
    {
        private readonly string _binding;
        private readonly List<List<(string Part, string Path)>> _composites = new List<List<(string, string)>>();
        private readonly InputActionType _type;
        private bool _actuated;
        private bool _isWaitingForRelease;
        private Vector2 _value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            _type = type;
            _binding = binding;
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public string name { get; }

        public bool enabled { get; private set; }

        public void Enable()
        {
            if (!enabled)
            {
                enabled = true;
                // A Button action enabled while its control is held stays quiet until a new press.
                _isWaitingForRelease = _type == InputActionType.Button && IsActuated(ReadControls());
                InputSystem.SetEnabled(this, true);
            }
        }

        public void Disable()
        {
            if (enabled)
            {
                enabled = false;
                InputSystem.SetEnabled(this, false);
                if (_actuated)
                {
                    Cancel();
                }
            }
        }

        public void Dispose()
        {
            Disable();
            started = performed = canceled = null;
        }

        /// <summary>The current value as Vector2 or float (x).</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) == typeof(Vector2))
            {
                return (TValue)(object)_value;
            }

            return (TValue)(object)_value.x;
        }

        internal List<(string Part, string Path)> AddComposite()
        {
            var parts = new List<(string Part, string Path)>();
            _composites.Add(parts);
            return parts;
        }

        internal void Evaluate()
        {
            Vector2 v = ReadControls();
            bool actuated = IsActuated(v);
            if (_isWaitingForRelease)
            {
                _isWaitingForRelease = actuated;
            }
            else if (actuated && !_actuated)
            {
                _actuated = true;
                _value = v;
                Fire(started);
                Fire(performed);
            }
            else if (!actuated && _actuated)
            {
                Cancel();
            }
            else if (actuated && _type != InputActionType.Button && (v.x != _value.x || v.y != _value.y))
            {
                _value = v;
                Fire(performed);
            }
        }

        /// <summary>Drops the state without callbacks (Engine.Reset).</summary>
        internal void ResetSilently()
        {
            enabled = false;
            _actuated = _isWaitingForRelease = false;
            _value = new Vector2(0f, 0f);
        }

        private Vector2 ReadControls()
        {
            Vector2 best = string.IsNullOrEmpty(_binding) ? new Vector2(0f, 0f) : InputSystem.Read(_binding);

            foreach (List<(string Part, string Path)> parts in _composites)
            {
                float x = 0f;
                float y = 0f;
                foreach ((string part, string path) in parts)
                {
                    float amount = InputSystem.Read(path).x;
                    switch (part.ToLowerInvariant())
                    {
                        case "up": y += amount; break;
                        case "down": y -= amount; break;
                        case "left": x -= amount; break;
                        case "right": x += amount; break;
                    }
                }

                float length = MathF.Sqrt(x * x + y * y);
                best = Stronger(best, length > 1f ? new Vector2(x / length, y / length) : new Vector2(x, y));
            }

            return best;
        }

        private static bool IsActuated(Vector2 v)
        {
            return v.x != 0f || v.y != 0f;
        }

        private static Vector2 Stronger(Vector2 a, Vector2 b)
        {
            return b.x * b.x + b.y * b.y > a.x * a.x + a.y * a.y ? b : a;
        }

        private void Cancel()
        {
            _actuated = false;
            _value = new Vector2(0f, 0f);
            Fire(canceled);
        }

        /// <summary>Calls each listener; an exception is logged and the rest still run, as in Unity.</summary>
        private void Fire(Action<CallbackContext> handlers)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(new CallbackContext(this));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>What a started/performed/canceled callback receives.</summary>
        public readonly struct CallbackContext
        {
            private readonly InputAction _action;

            internal CallbackContext(InputAction action)
            {
                _action = action;
            }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return _action.ReadValue<TValue>();
            }
        }
    }
}
