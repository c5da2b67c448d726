// Stand-in for the Input System's InputAction and its CallbackContext: a named action with a type
// and a value, whose started/performed/canceled reach PlayerInput.onActionTriggered while enabled.
//
// Host-side API, not Unity's: no device drives the actions here, so the host presses them itself.
//   Press()          sets the value 1f (a button pressed);
//   Release()        returns the value to its default (let go);
//   SetValue(v)      sets a value action's value (e.g. a Vector2 for Move); its default lets go.
// Pressing an action at rest raises started then performed; pressing a Value action again raises
// performed again (a Button stays pressed); releasing it raises canceled. A PassThrough action
// raises performed on every change, its release too. Only enabled actions raise; a disabled
// action ignores them. Disabling an action in progress cancels it.
// Find an action by name with InputActionAsset.FindAction, e.g. on the PlayerInput's actions.
using System;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named input signal. Its value is set by the host (Press, Release, SetValue) and read back with
    /// ReadValue; each phase change (started, performed, canceled) raises the owning asset's
    /// ActionTriggered. No device binds to it, so it has no bindings.
    /// </summary>
    public sealed class InputAction
    {
        private object Value;

        internal InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }

        public InputActionType type { get; }

        public InputActionMap actionMap { get; internal set; }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(new InputBinding[0]);

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }

            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }

            Value = null;
            if (IsInProgress)
            {
                Raise(InputActionPhase.Canceled);
            }

            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        /// <summary>
        /// The current value; the type's default while the action is at rest. Reading a type other
        /// than the one set throws, as reading a control of another type does.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            switch (Value)
            {
                case null:
                    return default;
                case TValue value:
                    return value;
                default:
                    throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{name}', which holds a value of type '{Value.GetType().Name}'.");
            }
        }

        /// <summary>
        /// Host-side, not Unity's: presses the action as a button would (value 1f).
        /// </summary>
        public void Press()
        {
            if (!enabled)
            {
                return;
            }

            Value = 1f;
            if (!IsInProgress)
            {
                Raise(InputActionPhase.Started);
                Raise(InputActionPhase.Performed);
            }
            else if (type == InputActionType.Value)
            {
                Raise(InputActionPhase.Performed);
            }
        }

        /// <summary>
        /// Host-side, not Unity's: moves a value action to the given value (started when it leaves
        /// rest, then performed); the type's default lets it go.
        /// </summary>
        public void SetValue<TValue>(TValue value) where TValue : struct
        {
            if (value.Equals(default(TValue)))
            {
                Release();
                return;
            }
            if (!enabled)
            {
                return;
            }

            Value = value;
            if (!IsInProgress && type != InputActionType.PassThrough)
            {
                Raise(InputActionPhase.Started);
            }
            Raise(InputActionPhase.Performed);
        }

        /// <summary>
        /// Host-side, not Unity's: lets the action go (its value returns to default).
        /// </summary>
        public void Release()
        {
            if (!enabled)
            {
                return;
            }

            Value = null;
            if (type == InputActionType.PassThrough)
            {
                Raise(InputActionPhase.Performed);
            }
            else if (IsInProgress)
            {
                Raise(InputActionPhase.Canceled);
                phase = InputActionPhase.Waiting;
            }
        }

        private bool IsInProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        private void Raise(InputActionPhase newPhase)
        {
            phase = newPhase;
            actionMap?.asset?.RaiseActionTriggered(new CallbackContext(this, newPhase));
        }

        /// <summary>
        /// What a callback receives: the action and the phase it entered. A default context has no
        /// action and reads default values.
        /// </summary>
        public struct CallbackContext
        {
            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                this.phase = phase;
            }

            public InputAction action { get; }

            public InputActionPhase phase { get; }

            public bool performed => phase == InputActionPhase.Performed;

            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => action == null ? default : action.ReadValue<TValue>();
        }
    }
}
