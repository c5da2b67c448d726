// Stand-in for UnityEngine's TextureWrapMode: how coordinates outside a texture map back into it
// (used by GetPixel, SetPixel and GetPixelBilinear).
namespace UnityEngine
{
    /// <summary>
    /// How coordinates outside a texture wrap.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }
}
