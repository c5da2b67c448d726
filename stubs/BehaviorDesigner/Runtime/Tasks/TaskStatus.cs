// Stand-in for Behavior Designer's TaskStatus: what a task's OnUpdate reports.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// The state of a task after an update.
    /// </summary>
    public enum TaskStatus
    {
        Failure,
        Success,
        Running
    }
}
