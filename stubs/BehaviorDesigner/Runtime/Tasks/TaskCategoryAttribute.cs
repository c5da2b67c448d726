// Stand-in for Behavior Designer's TaskCategoryAttribute: the editor category a task is listed under.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Editor category of a task; it does nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public string Category { get; }

        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }
    }
}
