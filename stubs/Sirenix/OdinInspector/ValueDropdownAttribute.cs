// Stand-in for Odin Inspector's ValueDropdownAttribute: offers the values a named member lists in an
// inspector dropdown; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Names the member that lists the dropdown's values; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter;

        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }
    }
}
