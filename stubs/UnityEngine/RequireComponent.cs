// Stand-in for UnityEngine's RequireComponent: GameObject.AddComponent adds the required component
// types first when the GameObject lacks them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Names component types that must be on the same GameObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] RequiredTypes;

        public RequireComponent(Type requiredComponent)
        {
            RequiredTypes = new[] { requiredComponent };
        }
    }
}
