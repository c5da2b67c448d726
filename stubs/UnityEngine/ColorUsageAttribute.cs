// Stand-in for UnityEngine's ColorUsageAttribute: an editor hint for colour fields (alpha shown, HDR).
using System;

namespace UnityEngine
{
    /// <summary>
    /// How the inspector edits a colour field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : Attribute
    {
        public readonly bool showAlpha;
        public readonly bool hdr;

        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
            this.showAlpha = showAlpha;
            this.hdr = hdr;
        }
    }
}
