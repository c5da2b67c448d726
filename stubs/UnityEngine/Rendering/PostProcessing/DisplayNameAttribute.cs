// Stand-in for the Post Processing stack's DisplayNameAttribute: the name a parameter shows under
// in the inspector.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Holds the display name given for a parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string displayName;

        public DisplayNameAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
}
