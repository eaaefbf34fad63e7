// Stand-in for the Input System's InputActionMap and InputActionSetupExtensions
// (UnityEngine.InputSystem): building actions and bindings in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>A named group of actions enabled and disabled together.</summary>
    public class InputActionMap : IDisposable
    {
        internal readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public void Enable()
        {
            _actions.ForEach(a => a.Enable());
        }

        public void Disable()
        {
            _actions.ForEach(a => a.Disable());
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = _actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            }

            return action;
        }

        public void Dispose()
        {
            _actions.ForEach(a => a.Dispose());
        }
    }

    /// <summary>Adds actions, bindings and composites in code.</summary>
    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            map._actions.Add(action);
            return action;
        }

        /// <summary>A "2DVector" composite with Up, Down, Left and Right parts.</summary>
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            return new CompositeSyntax(action.AddComposite());
        }

        /// <summary>Fills the parts of a composite binding.</summary>
        public readonly struct CompositeSyntax
        {
            private readonly List<(string Part, string Path)> _parts;

            internal CompositeSyntax(List<(string Part, string Path)> parts)
            {
                _parts = parts;
            }

            public CompositeSyntax With(string name, string binding)
            {
                _parts.Add((name, binding));
                return this;
            }
        }
    }
}
