// Stand-in for UnityEngine's TerrainLayer: a terrain layer asset; paints nothing.
namespace UnityEngine
{
    public sealed class TerrainLayer : Object
    {
    }
}
