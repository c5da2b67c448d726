/*
 * All saved data for one terrain segment: its type, size, height range, base height and grid
 * position, plus nested height, mesh, material and layer sections.
 */
using IXNOREN.World;

namespace IXNOREN.SaveLoad
{
    public sealed class TerrainSegmentSection : ISaveSection
    {
        public TerrainSegmentType SegmentType;
        public int Dimension;

        public float MaxHeight;
        public float MinHeight;
        public float BaseHeight;

        /// <summary>
        /// The nested height, mesh and material sections also keep their own index fields.
        /// </summary>
        public int TerrainGridIndexX;
        public int TerrainGridIndexZ;

        public TerrainHeightDataSection TerrainHeightData;
        public TerrainMeshSection TerrainMesh;
        public TerrainMaterialSection TerrainMaterial;
        public TerrainMaterialRFloatSection TerrainMaterialRFloat;
        public TerrainLayersSection TerrainLayers;
    }
}
