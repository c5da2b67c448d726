// Stand-in for the Post Processing stack's ParameterOverride<T>: an effect parameter's value.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// A parameter's value of type T, kept as set.
    /// </summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
    }
}
