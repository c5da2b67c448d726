// Stand-in for UnityEngine's RenderTextureSubElement: which part of a render texture a material binds.
namespace UnityEngine
{
    public enum RenderTextureSubElement
    {
        Color = 0,
        Depth = 1,
        Stencil = 2,
        Default = 3
    }
}
