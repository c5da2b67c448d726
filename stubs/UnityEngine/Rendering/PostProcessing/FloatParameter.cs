// Stand-in for the Post Processing stack's FloatParameter: a float effect parameter.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// A float parameter of an effect.
    /// </summary>
    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }
}
