// Stand-in for Behavior Designer's SharedVariable<T>: a variable tasks share, read and written through Value.
namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Holds one value of type T.
    /// </summary>
    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }
    }
}
