// Stand-in for the Post Processing stack's PostProcessRenderContext: what an effect is given while
// the stack renders; plain, the stack renders nothing here.
namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// The context of one render of the stack.
    /// </summary>
    public sealed class PostProcessRenderContext
    {
    }
}
