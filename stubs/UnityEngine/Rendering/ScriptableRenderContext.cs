// Stand-in for UnityEngine.Rendering's ScriptableRenderContext: the context a render pass is given; holds and
// submits nothing.
namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }
}
