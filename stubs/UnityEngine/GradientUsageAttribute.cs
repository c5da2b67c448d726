// Stand-in for UnityEngine's GradientUsageAttribute: an editor hint for gradient fields (HDR).
using System;

namespace UnityEngine
{
    /// <summary>
    /// How the inspector edits a gradient field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GradientUsageAttribute : Attribute
    {
        public readonly bool hdr;

        public GradientUsageAttribute(bool hdr)
        {
            this.hdr = hdr;
        }
    }
}
