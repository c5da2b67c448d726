/*
 * A terrain segment's grid indices with high- and low-resolution meshes, each saved to its own
 * file.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class TerrainMeshSection : ISaveSection
    {
        public int SegmentIndexX;
        public int SegmentIndexZ;

        public SaveableMesh MeshHighResolution;
        public SaveableMesh MeshLowResolution;
    }
}
