// Stand-in for Behavior Designer's Action: the base of tasks that do something.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// A task that acts.
    /// </summary>
    public abstract class Action : Task
    {
    }
}
