// Stand-in for UnityEngine's TextAreaAttribute: an editor hint that keeps its line counts.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Edits a string field in a multi-line area of the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public readonly int minLines;
        public readonly int maxLines;

        public TextAreaAttribute(int minLines, int maxLines)
        {
            this.minLines = minLines;
            this.maxLines = maxLines;
        }
    }
}
