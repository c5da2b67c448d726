using System;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Marks a GameObject field that must hold a prefab, never an object of the scene. It only tells
    /// the inspector what to accept; nothing checks it while the game runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PrefabObjectOnlyAttribute : Attribute
    {
    }
}
