// Stand-in for Behavior Designer's TaskDescriptionAttribute: the editor description of a task.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Editor description of a task; it does nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public string Description { get; }

        public TaskDescriptionAttribute(string description)
        {
            Description = description;
        }
    }
}
