// Stand-in for UnityEngine's RangeAttribute: an editor hint that keeps its limits; values are not clamped.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Limits of a number field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
