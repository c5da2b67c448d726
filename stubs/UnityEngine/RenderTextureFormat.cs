// Stand-in for UnityEngine's RenderTextureFormat: the formats the game names.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGBFloat = 11,
        RFloat = 14
    }
}
