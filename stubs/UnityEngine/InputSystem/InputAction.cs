// Stand-in for the Input System's InputAction and its CallbackContext: a named action with a type,
// bindings and a value, raising started/performed/canceled while enabled.
//
// Host-side API, not Unity's: no device drives the actions here, so the host drives them itself.
//   Press()          sets the value 1f (a button pressed);
//   Release()        returns the value to its default (a button or stick let go);
//   SetValue<T>(v)   sets any value, e.g. a Vector2 for Move.
// Each raises the phases Unity would for the action's type (see InputActionType): a Button raises
// started and performed when pressed past 0.5 and canceled when let go below 0.375; a Value raises
// started and performed when it leaves its default, performed on each change, canceled when it
// returns to default; a PassThrough raises performed on every change. Only enabled actions raise;
// a disabled action ignores them. Disabling an action in progress cancels it. A callback that throws
// is logged and the other callbacks still run.
// Find an action by name with InputActionAsset.FindAction, e.g. on the PlayerInput's actions.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named input signal. Its value is set by the host (Press, Release, SetValue) and read back
    /// with ReadValue; phase changes raise started, performed and canceled, then the owning map's
    /// actionTriggered.
    /// </summary>
    public sealed class InputAction
    {
        /// <summary>
        /// Default press point of a button, and the fraction of it below which a pressed button
        /// counts as released (InputSettings' defaults).
        /// </summary>
        private const float ButtonPressPoint = 0.5f;
        private const float ButtonReleaseThreshold = 0.75f;

        private readonly List<InputBinding> Bindings = new List<InputBinding>();

        private object Value;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
            {
                Bindings.Add(new InputBinding(binding, name));
            }
        }

        public string name { get; }

        public InputActionType type { get; }

        public InputActionMap actionMap { get; internal set; }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(Bindings.ToArray());

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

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
        public void Press() => SetValue(1f);

        /// <summary>
        /// Host-side, not Unity's: lets the action go (its value returns to default).
        /// </summary>
        public void Release() => Apply(null);

        /// <summary>
        /// Host-side, not Unity's: sets the action's value and raises the phases its type gives.
        /// </summary>
        public void SetValue<TValue>(TValue value) where TValue : struct => Apply(value);

        private bool IsInProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        private void Apply(object value)
        {
            if (!enabled)
            {
                return;
            }

            Value = value;
            var magnitude = Magnitude(value);

            switch (type)
            {
                case InputActionType.PassThrough:
                    Raise(InputActionPhase.Performed);
                    break;

                case InputActionType.Button:
                    if (!IsInProgress && magnitude >= ButtonPressPoint)
                    {
                        Raise(InputActionPhase.Started);
                        Raise(InputActionPhase.Performed);
                    }
                    else if (IsInProgress && magnitude < ButtonPressPoint * ButtonReleaseThreshold)
                    {
                        Raise(InputActionPhase.Canceled);
                        phase = InputActionPhase.Waiting;
                    }
                    break;

                default:
                    if (magnitude > 0f)
                    {
                        if (!IsInProgress)
                        {
                            Raise(InputActionPhase.Started);
                        }
                        Raise(InputActionPhase.Performed);
                    }
                    else if (IsInProgress)
                    {
                        Raise(InputActionPhase.Canceled);
                        phase = InputActionPhase.Waiting;
                    }
                    break;
            }
        }

        /// <summary>
        /// How far a value is actuated: the absolute value of a number, the length of a vector, 1 for
        /// true or any other value that differs from its type's default.
        /// </summary>
        private static float Magnitude(object value)
        {
            switch (value)
            {
                case null:
                    return 0f;
                case float f:
                    return Math.Abs(f);
                case double d:
                    return (float)Math.Abs(d);
                case int i:
                    return Math.Abs(i);
                case bool b:
                    return b ? 1f : 0f;
                case Vector2 v2:
                    return v2.magnitude;
                case Vector3 v3:
                    return v3.magnitude;
                default:
                    return value.Equals(Activator.CreateInstance(value.GetType())) ? 0f : 1f;
            }
        }

        private void Raise(InputActionPhase newPhase)
        {
            phase = newPhase;
            var context = new CallbackContext(this, newPhase);

            switch (newPhase)
            {
                case InputActionPhase.Started:
                    InvokeSafely(started, context, "started");
                    break;
                case InputActionPhase.Performed:
                    InvokeSafely(performed, context, "performed");
                    break;
                case InputActionPhase.Canceled:
                    InvokeSafely(canceled, context, "canceled");
                    break;
            }

            actionMap?.RaiseActionTriggered(context);
        }

        /// <summary>
        /// Calls each callback in turn; one that throws is logged and the rest still run.
        /// </summary>
        internal static void InvokeSafely(Action<CallbackContext> callbacks, CallbackContext context, string callbackName)
        {
            if (callbacks == null)
            {
                return;
            }

            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception exception)
                {
                    Debug.LogError($"{exception.GetType().Name} while executing '{callbackName}' callbacks of '{context.action?.name}'");
                    Debug.LogException(exception);
                }
            }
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

            public bool started => phase == InputActionPhase.Started;

            public bool performed => phase == InputActionPhase.Performed;

            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => action == null ? default : action.ReadValue<TValue>();
        }
    }
}
