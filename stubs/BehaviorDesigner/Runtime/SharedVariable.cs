// Stand-in for Behavior Designer's SharedVariable: the base of the variables tasks share.
namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// The untyped base of SharedVariable&lt;T&gt;.
    /// </summary>
    public abstract class SharedVariable
    {
    }
}
