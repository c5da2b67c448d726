/*
 * Fills every local heightmap cell with one constant height.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WGTerrainHeightFlatModule : WGTerrainHeightModuleBase
    {
        public float Value;

        public override string Name => "Heightmap (Flat)";

        public override void Generate()
        {
            // The clamped value is stored back into the field, so 1.4 becomes 1 and -0.2 becomes 0
            // before filling.
            Value = Mathf.Clamp01(Value);
            for (int z = 0; z < Zone.HeightMapDimensions; z++)
            {
                for (int x = 0; x < Zone.HeightMapDimensions; x++)
                {
                    SetLocal(x, z, Value);
                }
            }
        }
    }
}
