// Stand-in for the Post Processing stack's BoolParameter: a bool effect parameter (e.g. an
// effect's enabled).
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// A bool parameter of an effect.
    /// </summary>
    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }
}
