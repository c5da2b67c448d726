// Stand-in for the Post Processing stack's PostProcessEvent: where in the stack an effect runs.
namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// The injection point of a custom effect.
    /// </summary>
    public enum PostProcessEvent
    {
        AfterStack = 2
    }
}
