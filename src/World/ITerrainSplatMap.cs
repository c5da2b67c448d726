/*
 * A terrain splat map that can be converted to a Texture2D.
 */
using IXNOREN.Entities;

namespace IXNOREN.World
{
    public interface ITerrainSplatMap
    {
        public UnityEngine.Texture2D ToTexture2D();
    }
}
