// Stand-in for Odin Inspector's ReadOnlyAttribute: shows a member in the inspector without letting it be
// edited; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector read-only marker; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
