// Stand-in for Odin Inspector's BoxGroupAttribute: groups a member in a boxed inspector group; no effect here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector grouping by name; kept for the callers, it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class BoxGroupAttribute : Attribute
    {
        public string GroupID;

        public BoxGroupAttribute(string group)
        {
            GroupID = group;
        }
    }
}
