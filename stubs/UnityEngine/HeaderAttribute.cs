// Stand-in for UnityEngine's HeaderAttribute: an editor hint that keeps its header text.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A header shown above fields in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}
