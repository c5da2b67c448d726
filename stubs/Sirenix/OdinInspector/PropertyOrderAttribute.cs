// Stand-in for Odin Inspector's PropertyOrderAttribute: orders a member among the others in the
// inspector; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector order; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public float Order;

        public PropertyOrderAttribute(float order)
        {
            Order = order;
        }
    }
}
