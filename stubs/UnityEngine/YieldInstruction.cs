// Stand-in for UnityEngine's YieldInstruction: the base of the instructions a coroutine yields.
namespace UnityEngine
{
    /// <summary>
    /// Base class for the engine's yield instructions.
    /// </summary>
    public class YieldInstruction
    {
    }
}
