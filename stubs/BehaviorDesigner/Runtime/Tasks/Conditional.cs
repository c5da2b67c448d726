// Stand-in for Behavior Designer's Conditional: the base of tasks that test something.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// A task that checks a condition.
    /// </summary>
    public abstract class Conditional : Task
    {
    }
}
