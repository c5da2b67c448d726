// Stand-in for the Post Processing stack's MinAttribute: the least value a parameter may take in
// the inspector.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Holds the minimum given for a parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class MinAttribute : Attribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
