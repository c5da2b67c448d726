/*
 * Builds and holds a terrain tile's two meshes, a fine grid sampled every 2 height-map cells and a
 * coarse one every 8, and saves and loads them. Instances come from InstantiateFromTemplate, which
 * clones a cached prefab and sets the filter and renderer properties that the other methods use.
 * Rebuild runs three steps in order. PartA destroys the old meshes and sizes the buffers, PartB
 * fills vertices and triangles from the segment's heights, and PartC builds and assigns the
 * meshes, gives the fine mesh a collider and refreshes the LOD bounds. WasMeshUpdated links
 * rebuilding to saving, so unchanged meshes are skipped on ordinary saves.
 */
using UnityEngine;
using UnityEngine.Rendering;

using IXNOREN.SaveLoad;
using IXNOREN.Utils;


namespace IXNOREN.World
{
    public sealed class TerrainMesh : IXNORENBehaviour, ISaveable<TerrainMeshSection>
    {
        public const string PrefabTemplatePath = "Prefabs/Environment/TerrainMeshTemplate";
        /// <summary>
        /// Both step sizes count height-map cells per vertex; a 64-cell map gives 64/2+1 = 33
        /// vertices per side at high resolution and 64/8+1 = 9 at low.
        /// </summary>
        public const int HighResolutionStepSize = 2;
        public const int LowResolutionStepSize = 8;


        #region Fields

        public int SegmentIndexX;
        public int SegmentIndexZ;

        public GameObject HighResolution;
        public GameObject LowResolution;

        #endregion


        #region Properties

        public MeshFilter HighResolutionFilter { get; private set; }
        public MeshRenderer HighResolutionRenderer { get; private set; }


        public MeshFilter LowResolutionFilter { get; private set; }
        public MeshRenderer LowResolutionRenderer { get; private set; }

        #endregion


        // Internals

        private bool WasMeshUpdated = false;

        /// <summary>
        /// Loaded once by InstantiateFromTemplate and shared by every instance afterwards.
        /// </summary>
        private static GameObject PrefabTemplate;

        public void SetMaterial(Material material)
        {
            HighResolutionRenderer.material = material;
            LowResolutionRenderer.material = material;
        }

        /// <summary>
        /// The three steps are also public; when called separately they must keep this order, since
        /// PartB fills the meshes PartA creates and PartC builds them.
        /// </summary>
        public void Rebuild(TerrainSegment segment, float maxHeight)
        {
            (CustomMesh high, CustomMesh low) = RebuildPartA(segment, maxHeight);
            RebuildPartB(high, low, segment, maxHeight);
            RebuildPartC(high, low);
            WasMeshUpdated = true;
        }

        public (CustomMesh, CustomMesh) RebuildPartA(TerrainSegment segment, float maxHeight)
        {
            // Frees the meshes the filters currently hold before new ones are made, so each
            // rebuild replaces rather than adds.
            Clear();

            CustomMesh high = PrepareMesh(GetName(true), segment, HighResolutionStepSize, maxHeight);
            CustomMesh low = PrepareMesh(GetName(false), segment, LowResolutionStepSize, maxHeight);
            return (high, low);
        }

        public void RebuildPartB(CustomMesh high, CustomMesh low, TerrainSegment segment, float maxHeight)
        {
            GenerateMesh(high, segment, HighResolutionStepSize, maxHeight);
            GenerateMesh(low, segment, LowResolutionStepSize, maxHeight);
        }

        public void RebuildPartC(CustomMesh high, CustomMesh low)
        {
            high.Build();
            low.Build();

            HighResolutionFilter.mesh = high.Mesh;
            LowResolutionFilter.mesh = low.Mesh;
            WasMeshUpdated = true;

            // Only the high-resolution object gets a collider, and it reuses the fine mesh;
            // GetOrAddComponent adds it on the first rebuild and reuses it after that.
            HighResolution.gameObject.GetOrAddComponent<MeshCollider>().sharedMesh = high.Mesh;

            GetComponent<LODGroup>()?.RecalculateBounds();
        }

        private CustomMesh PrepareMesh(string name, TerrainSegment segment, int xzStep, float yScale)
        {
            CustomMesh mesh = new CustomMesh(name, true);

            // Vertices per side. For example, a 64-wide map at step 2 gives 33, so 1089 vertices.
            // With the 16-bit index format, indices only reach 65535, so dim*dim must stay within
            // that.
            int dim = segment.HeightData.LocalHeightMap.GetLength(0) / xzStep + 1;
            int est_vertex_count = dim * dim;
            mesh.InitializeBuffers(est_vertex_count, 6, IndexFormat.UInt16);

            return mesh;
        }

        private void GenerateMesh(CustomMesh mesh, TerrainSegment segment, int xzStep, float yScale)
        {
            int fulldim = segment.HeightData.LocalHeightMap.GetLength(0);

            // fulldim/xzStep+1 equals the number of x values the loop below visits (0, step, … up
            // to fulldim), so the row-major index z*dim+x matches the order in which vertices are
            // added.
            int dim = fulldim / xzStep + 1;

            // UVs run from 0 at the first vertex to 1 at x or z equal to fulldim.
            float uvMultiplier = 1f / fulldim;

            // Both loops run to fulldim inclusive, one past the last local cell, so the final row
            // and column are read through SafeSample's fallback branch.
            for (int z = 0; z <= fulldim; z += xzStep)
            {
                for (int x = 0; x <= fulldim; x += xzStep)
                {
                    float height = SafeSample(x, z, segment);
                    mesh.Vertices.Add(new Vector3(x, height * yScale, z));
                    mesh.UVs.Add(new Vector2(x * uvMultiplier, z * uvMultiplier));
                }
            }

            // Each grid cell becomes two triangles. With dim 3, the cell at x=0, z=0 uses indices
            // 0, 1, 4 and 3 and emits (0,3,1) and (3,4,1). Both share the 3–1 diagonal and keep
            // one winding, and reversing the order would flip which side faces front.
            for (var z = 0; z < dim - 1; z++)
            {
                for (var x = 0; x < dim - 1; x++)
                {
                    int idx00 = z * dim + x;
                    int idx10 = z * dim + x + 1;
                    int idx11 = (z + 1) * dim + x + 1;
                    int idx01 = (z + 1) * dim + x;

                    mesh.Indices.Add(idx00);
                    mesh.Indices.Add(idx01);
                    mesh.Indices.Add(idx10);
                    mesh.Indices.Add(idx01);
                    mesh.Indices.Add(idx11);
                    mesh.Indices.Add(idx10);
                }
            }
        }

        private float SafeSample(int x, int z, TerrainSegment segment)
        {
            // Coordinates inside the segment read its own map. Others are shifted to grid-absolute
            // coordinates and read from the parent; with Dimensions 64 and grid X 2, local x 64
            // becomes 192.
            if (x >= 0 && x < segment.Dimensions && z >= 0 && z < segment.Dimensions)
            {
                return segment.HeightData.LocalHeightMap[x, z];
            }
            else
            {
                int trueX = segment.Dimensions * segment.TerrainGridIndexX;
                int trueZ = segment.Dimensions * segment.TerrainGridIndexZ;
                return segment.Parent.GetHeight01(trueX + x, trueZ + z);
            }
        }

        public void Clear()
        {
            // Each mesh is destroyed and the filter's reference is then cleared, so the filter no
            // longer points at the destroyed object.
            if (HighResolutionFilter.mesh != null)
            {
                Destroy(HighResolutionFilter.mesh);
                HighResolutionFilter.mesh = null;
            }

            if (LowResolutionFilter.mesh != null)
            {
                Destroy(LowResolutionFilter.mesh);
                LowResolutionFilter.mesh = null;
            }
        }

        private string GetName(bool forHighResolution)
        {
            // Gives names such as TerrainMesh_3_5_HighResolution; the same name is passed to
            // SaveableMesh when saving.
            return $"TerrainMesh_{SegmentIndexX}_{SegmentIndexZ}_{(forHighResolution ? "High" : "Low")}Resolution";
        }

        #region Save & Load

        public void OnSave(TerrainMeshSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // An unchanged mesh is skipped unless it is a world generation save. That leaves any previously
            // written mesh data in the section untouched.
            if (saveAction != SaveAction.WorldGeneration && !WasMeshUpdated)
            {
                return;
            }

            saveSection.SegmentIndexX = SegmentIndexX;
            saveSection.SegmentIndexZ = SegmentIndexZ;

            // New SaveableMesh objects replace any earlier ones in the section and write whatever
            // meshes the filters currently hold.
            saveSection.MeshHighResolution = new SaveableMesh(HighResolutionFilter.mesh, slot, sceneId, GetName(true));
            saveSection.MeshHighResolution.OnSave();

            saveSection.MeshLowResolution = new SaveableMesh(LowResolutionFilter.mesh, slot, sceneId, GetName(false));
            saveSection.MeshLowResolution.OnSave();

            // Clearing the flag makes later ordinary saves skip this mesh until the next rebuild
            // sets it again.
            WasMeshUpdated = false;
        }

        public void OnLoad(TerrainMeshSection saveSection, int slot, string sceneId)
        {
            SegmentIndexX = saveSection.SegmentIndexX;
            SegmentIndexZ = saveSection.SegmentIndexZ;

            // The current meshes are destroyed before the loaded ones take their place on the
            // filters.
            Clear();

            saveSection.MeshHighResolution.OnLoad();
            HighResolutionFilter.mesh = saveSection.MeshHighResolution.Mesh;

            saveSection.MeshLowResolution.OnLoad();
            LowResolutionFilter.mesh = saveSection.MeshLowResolution.Mesh;
        }

        #endregion

        #region Static Methods

        public static TerrainMesh InstantiateFromTemplate(int indexX, int indexZ)
        {
            if (PrefabTemplate == null)
            {
                PrefabTemplate = Resources.Load<GameObject>(PrefabTemplatePath);
            }

            GameObject go = GameObject.Instantiate(PrefabTemplate);

            TerrainMesh mesh = go.GetComponent<TerrainMesh>();
            mesh.SegmentIndexX = indexX;
            mesh.SegmentIndexZ = indexZ;
            // The filter and renderer properties are assigned only here, so SetMaterial, Clear and
            // the rebuild steps expect instances created through this method.
            mesh.HighResolutionFilter = mesh.HighResolution.GetComponent<MeshFilter>();
            mesh.HighResolutionRenderer = mesh.HighResolution.GetComponent<MeshRenderer>();
            mesh.LowResolutionFilter = mesh.LowResolution.GetComponent<MeshFilter>();
            mesh.LowResolutionRenderer = mesh.LowResolution.GetComponent<MeshRenderer>();
            return mesh;
        }
        #endregion
    }
}
