// Stand-in for UnityEngine's HideInInspector: an editor hint; nothing here reads it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Hides a field from the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
