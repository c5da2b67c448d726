// Stand-in for Odin Inspector's TitleAttribute: draws a title above a member in the inspector; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector title; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class TitleAttribute : Attribute
    {
        public string Title;

        public TitleAttribute(string title)
        {
            Title = title;
        }
    }
}
