// Stand-in for UnityEngine's TooltipAttribute: an editor hint that keeps its text.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A tooltip for a field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
