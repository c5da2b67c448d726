// Stand-in for the Post Processing stack's ParameterOverride and ParameterOverride<T>: an effect
// parameter's value and whether it overrides the value below it.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Whether a parameter overrides the value of the volumes below it.
    /// </summary>
    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    /// <summary>
    /// A parameter's value of type T; Override sets it and marks it as overriding.
    /// </summary>
    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride()
            : this(default, false)
        {
        }

        public ParameterOverride(T value)
            : this(value, false)
        {
        }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }
}
