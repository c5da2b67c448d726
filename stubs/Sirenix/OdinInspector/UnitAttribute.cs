// Stand-in for Odin Inspector's UnitAttribute: shows a value stored in one unit as another unit in the
// inspector; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// The unit a value is stored in and the unit it is shown in; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class UnitAttribute : Attribute
    {
        public Units Base;
        public Units Display;

        public UnitAttribute(Units @base, Units display)
        {
            Base = @base;
            Display = display;
        }
    }
}
