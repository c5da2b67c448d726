// Stand-in for Odin Inspector's ShowInInspectorAttribute: shows a member in the inspector without
// serializing it; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector display marker; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ShowInInspectorAttribute : Attribute
    {
    }
}
