// Stand-in for UnityEngine's RenderTextureSubElement: which part of a render texture a material binds.
namespace UnityEngine
{
    public enum RenderTextureSubElement
    {
        Depth = 1
    }
}
