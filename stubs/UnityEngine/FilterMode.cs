// Stand-in for UnityEngine's FilterMode: kept on textures; sampling here is nearest or bilinear as
// each call asks.
namespace UnityEngine
{
    /// <summary>
    /// How a texture is filtered when sampled.
    /// </summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }
}
