// Stand-in for UnityEngine's ExecuteInEditMode: an editor hint; there is no edit mode here.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Lets a script run in edit mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
