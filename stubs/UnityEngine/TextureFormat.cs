// Stand-in for UnityEngine's TextureFormat: the pixel layouts the game asks for. Texture2D and its
// kin store their pixels in that layout, so raw data reads back as Unity gives it.
namespace UnityEngine
{
    /// <summary>
    /// How a texture's pixels are laid out in memory.
    /// </summary>
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
        DXT5 = 12,
        RFloat = 18,
        RGBAFloat = 20,
        R8 = 63
    }
}
