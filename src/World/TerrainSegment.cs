/*
 * Represents one square tile of a terrain grid: its height data, display mesh, material, layer
 * maps and regrowth controller, plus the GameObject that places them in the world. The sculpting
 * setters change heights and mark the tile dirty. SyncTerrainData and RebuildSteepnessMap then
 * rebuild the mesh and the steepness map and clear their own flags. The full constructor creates
 * every part and calls Initialize. The single-argument constructor leaves them empty for OnLoad,
 * which reads the saved shape, loads or creates each part and then calls Initialize.
 */
using UnityEngine;

using IXNOREN.SaveLoad;
using IXNOREN.Utils;


namespace IXNOREN.World
{
    public sealed class TerrainSegment : ITerrainSegment, ISaveable<TerrainSegmentSection>
    {
        public TerrainSegmentType SegmentType => TerrainSegmentType.Initialized;

        #region Properties

        public TerrainGrid Parent { get; set; }

        public TerrainHeightData HeightData { get; private set; }

        public TerrainMesh TerrainMesh { get; private set; }
        
        public GameObject TerrainGameObject { get; private set; }
        
        public TerrainMaterialBase TerrainMaterial { get; private set; }
        
        public TerrainSegmentLayerManager TerrainLayers { get; private set; }

        public RegrowthController RegrowthController { get; private set; }

        /// <summary>
        /// Cells per side, and also the tile's world width, since the GameObject sits at Dimensions
        /// times the grid index.
        /// </summary>
        public int Dimensions { get; private set; }

        public float MaxHeight { get; private set; }

        public float MinHeight { get; private set; }

        public int TerrainGridIndexX { get; private set; }

        public int TerrainGridIndexZ { get; private set; }

        public Bounds Bounds { get; private set; }

        public bool Active
        {
            get => TerrainGameObject.activeInHierarchy;
            set => TerrainGameObject.SetActive(value);
        }

        /// <summary>
        /// Reads true while either rebuild is pending; setting it sets both flags, so one height
        /// change queues both a mesh and a steepness rebuild.
        /// </summary>
        public bool IsHeightmapDirty
        {
            get => IsSteepnessDirty || IsMeshDirty;
            set
            {
                IsSteepnessDirty = value;
                IsMeshDirty = value;
            }
        }

        public bool IsSteepnessDirty { get; private set; }

        public bool IsMeshDirty { get; private set; }

        #endregion


        /// <summary>
        /// Leaves shape and parts unset; OnLoad creates any missing part and then runs Initialize.
        /// </summary>
        public TerrainSegment(TerrainGrid parent)
        {
            Parent = parent;
        }

        public TerrainSegment(TerrainGrid parent, int dimension, float minHeight, float maxHeight, int gridIndexX, int gridIndexZ)
        {
            Parent = parent;

            Dimensions = dimension;
            MinHeight = minHeight;
            MaxHeight = maxHeight;
            TerrainGridIndexX = gridIndexX;
            TerrainGridIndexZ = gridIndexZ;

            HeightData = new TerrainHeightData(this, dimension, gridIndexX, gridIndexZ);
            TerrainMesh = TerrainMesh.InstantiateFromTemplate(TerrainGridIndexX, TerrainGridIndexZ);
            TerrainMaterial = new TerrainMaterialRFloat(dimension, gridIndexX, gridIndexZ);
            TerrainLayers = new TerrainSegmentLayerManager(this);

            // Initialize needs TerrainMesh and TerrainMaterial already set, because it parents the
            // mesh and assigns the material.
            Initialize();
        }

        public void Initialize()
        {
            // A new RegrowthController is created on each call, including the call at the end of
            // OnLoad.
            RegrowthController = new RegrowthController(this);

            BuildGameObject();
            BuildBounds();

            UpdateMeshMaterial();

            // Setting both flags makes the next SyncTerrainData and RebuildSteepnessMap build from
            // the current heights.
            IsHeightmapDirty = true;
        }

        private void BuildGameObject()
        {
            // An existing object is kept as it is, so a repeated Initialize does not recreate or
            // reposition it.
            if (TerrainGameObject != null)
            {
                return;
            }

            TerrainGameObject = new GameObject($"TerrainSegment_{TerrainGridIndexX}_{TerrainGridIndexZ}");
            // If Parent or its holder is null, the tile stays at the scene root.
            TerrainGameObject.transform.parent = Parent?.TerrainHolderGo?.transform;
            // The tile origin is (Dimensions × grid X, MinHeight, Dimensions × grid Z); for
            // example, 64 cells at grid (2,1) with MinHeight 10 gives (128, 10, 64).
            TerrainGameObject.transform.SetPosition(Dimensions * TerrainGridIndexX, MinHeight, Dimensions * TerrainGridIndexZ);
            TerrainGameObject.layer = (int)LayerMasks.Terrain;
            // The tile starts inactive; the Active property switches it on.
            TerrainGameObject.SetActive(false);

            TerrainMesh.transform.parent = TerrainGameObject.transform;
            TerrainMesh.name = $"TerrainMesh_{TerrainGridIndexX}_{TerrainGridIndexZ}";
            // A zero local position lets the mesh's local vertex coordinates 0..Dimensions line up
            // with the tile's world span.
            TerrainMesh.transform.localPosition = Vector3.zero;
        }

        public void UpdateMeshMaterial()
        {
            TerrainMesh.SetMaterial(TerrainMaterial.MaterialInstance);
        }

        private void BuildBounds()
        {
            // Integer division halves Dimensions; with 64 at grid X 2, the center x is 128+32 =
            // 160. The vector named extents goes to Unity's Bounds as its size, so the box spans
            // 128..192 and MinHeight..MaxHeight.
            Vector3 centroid = new Vector3(
                (TerrainGridIndexX * Dimensions) + (Dimensions / 2),
                MinHeight + ((MaxHeight - MinHeight) * 0.5f),
                (TerrainGridIndexZ * Dimensions) + (Dimensions / 2)
            );
            Vector3 extents = new Vector3(Dimensions, (MaxHeight - MinHeight), Dimensions);
            Bounds = new Bounds(centroid, extents);
        }

        public void SyncTerrainData()
        {
            if (IsMeshDirty)
            {
                // MaxHeight is the vertical scale, so mesh y is the 0..1 height times MaxHeight,
                // placed on top of the GameObject's MinHeight offset.
                TerrainMesh.Rebuild(this, MaxHeight);
                IsMeshDirty = false;
            }
        }

        public bool IsValidTerrainCoordinate(int x, int z)
        {
            return x >= 0 && z >= 0 && x < Dimensions && z < Dimensions;
        }

        public bool TryGetTerrainCoordinate(int worldX, int worldZ, out int localX, out int localZ)
        {
            localX = 0;
            localZ = 0;
            // World cell ranges are half-open. With Dimensions 64 and grid X 1, worldX 70 gives
            // localX 6, while 128 belongs to the next tile and returns false with both outputs
            // left at 0.
            int minX = TerrainGridIndexX * Dimensions;
            int maxX = minX + Dimensions;
            int minZ = TerrainGridIndexZ * Dimensions;
            int maxZ = minZ + Dimensions;

            if (worldX < minX || worldZ < minZ || worldX >= maxX || worldZ >= maxZ)
            {
                return false;
            }

            localX = worldX - minX;
            localZ = worldZ - minZ;
            return true;
        }

        public void RebuildSteepnessMap()
        {
            if (!IsSteepnessDirty)
            {
                return;
            }

            HeightData.BuildSteepnessMap();
            IsSteepnessDirty = false;
        }

        #region Sculpting: setters

        public void SetHeight(int x, int z, float height)
        {
            HeightData.SetHeight(x, z, height);
            IsHeightmapDirty = true;
        }

        public void SetHeights(int xOffset, int zOffset, float[,] heights)
        {
            HeightData.SetHeights(xOffset, zOffset, heights);
            IsHeightmapDirty = true;
        }

        public void SetAllHeights(float[,] source, int sourceXOffset, int sourceZOffset)
        {
            HeightData.SetAllHeights(source, sourceXOffset, sourceZOffset);
            IsHeightmapDirty = true;
        }

        /// <summary>
        /// Fills a full Dimensions × Dimensions array with one value and routes it through
        /// SetHeights, so the dirty flags are set too.
        /// </summary>
        public void SetAllHeights(float height)
        {
            float[,] heights = new float[Dimensions, Dimensions];
            for (int z = 0; z < Dimensions; z++)
            {
                for (int x = 0; x < Dimensions; x++)
                {
                    heights[x, z] = height;
                }
            }

            SetHeights(0, 0, heights);
        }

        #endregion

        #region Sculpting: getters

        public float GetHeight(int x, int z)
        {
            return HeightData.GetHeightClamped(x, z);
        }

        public float GetHeightWS(float worldX, float worldZ)
        {
            // Converts to local cells clamped to 0..Dimensions, truncates them, reads the 0..1
            // height and maps it between MinHeight and MaxHeight; heights 10 to 110 and a sample
            // of 0.25 give 35.
            int x = (int)Mathf.Clamp(worldX - (TerrainGridIndexX * Dimensions), 0, Dimensions);
            int z = (int)Mathf.Clamp(worldZ - (TerrainGridIndexZ * Dimensions), 0, Dimensions);
            float height01 = GetHeight(x, z);
            return Mathf.Lerp(MinHeight, MaxHeight, height01);
        }

        public float[,] GetHeights()
        {
            return GetHeights(0, 0, Dimensions, Dimensions);
        }

        public float[,] GetHeights(int x, int y, int width, int height)
        {
            return HeightData.GetHeights(x, y, width, height);
        }

        public float GetSteepnessEuler(int x, int z)
        {
            return HeightData.GetSteepnessEuler(x, z);
        }

        public float GetSteepness01(int x, int z)
        {
            return HeightData.GetSteepness01(x, z);
        }

        public Vector3 GetWorldPosition(float x, float z)
        {
            float y = GetHeight((int)x, (int)z);
            return new Vector3(x, y, z);
        }
        #endregion

        #region Save & Load

        public void OnSave(TerrainSegmentSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // The tile's shape fields are written only on world generation saves. The child sections are
            // still passed the save action so they can skip their own unchanged data.
            if (saveAction == SaveAction.WorldGeneration)
            {
                saveSection.SegmentType = SegmentType;
                saveSection.Dimension = Dimensions;
                saveSection.MinHeight = MinHeight;
                saveSection.MaxHeight = MaxHeight;
                saveSection.TerrainGridIndexX = TerrainGridIndexX;
                saveSection.TerrainGridIndexZ = TerrainGridIndexZ;
            }

            // Each part receives its earlier section through SafeSave, and the returned value is
            // stored back. For the material, only the field matching its concrete type is written.
            saveSection.TerrainHeightData = SaveUtils.SafeSave(saveSection.TerrainHeightData, HeightData, slot, sceneId, saveAction);
            saveSection.TerrainMesh = SaveUtils.SafeSave(saveSection.TerrainMesh, TerrainMesh, slot, sceneId, saveAction);
            saveSection.TerrainLayers = SaveUtils.SafeSave(saveSection.TerrainLayers, TerrainLayers, slot, sceneId, saveAction);
            if (TerrainMaterial is TerrainMaterial)
            {
                saveSection.TerrainMaterial = SaveUtils.SafeSave(saveSection.TerrainMaterial, TerrainMaterial as TerrainMaterial, slot, sceneId, saveAction);
            }
            else if (TerrainMaterial is TerrainMaterialRFloat)
            {
                saveSection.TerrainMaterialRFloat = SaveUtils.SafeSave(saveSection.TerrainMaterialRFloat, TerrainMaterial as TerrainMaterialRFloat, slot, sceneId, saveAction);
            }
        }

        public void OnLoad(TerrainSegmentSection saveSection, int slot, string sceneId)
        {
            // Shape fields are restored first because the parts created below use Dimensions and
            // the grid indices.
            Dimensions = saveSection.Dimension;
            MinHeight = saveSection.MinHeight;
            MaxHeight = saveSection.MaxHeight;
            TerrainGridIndexX = saveSection.TerrainGridIndexX;
            TerrainGridIndexZ = saveSection.TerrainGridIndexZ;

            // A part that already exists is reused and loaded in place; a missing one is created
            // first.
            HeightData ??= new TerrainHeightData(this, Dimensions, TerrainGridIndexX, TerrainGridIndexZ);
            HeightData.OnLoad(saveSection.TerrainHeightData, slot, sceneId);

            // Whichever material section is present decides the material type; an existing
            // material of the other type is replaced by a new one.
            if (saveSection.TerrainMaterial != null)
            {
                TerrainMaterial = TerrainMaterial as TerrainMaterial ?? new TerrainMaterial();
                (TerrainMaterial as TerrainMaterial).OnLoad(saveSection.TerrainMaterial, slot, sceneId);
            }
            else if (saveSection.TerrainMaterialRFloat != null)
            {
                TerrainMaterial = TerrainMaterial as TerrainMaterialRFloat ?? new TerrainMaterialRFloat();
                (TerrainMaterial as TerrainMaterialRFloat).OnLoad(saveSection.TerrainMaterialRFloat, slot, sceneId);
            }

            TerrainLayers ??= new TerrainSegmentLayerManager(this);
            TerrainLayers.OnLoad(saveSection.TerrainLayers, slot, sceneId);
            // This must follow the material load, since the layers take that material's regrowth
            // map.
            TerrainLayers.SetRegrowthMap(TerrainMaterial.RegrowthMap);

            TerrainMesh ??= TerrainMesh.InstantiateFromTemplate(TerrainGridIndexX, TerrainGridIndexZ);
            TerrainMesh.OnLoad(saveSection.TerrainMesh, slot, sceneId);

            // Runs last so the GameObject, bounds and material assignment see the loaded parts,
            // and both dirty flags end up set.
            Initialize();
        }

        #endregion
    }
}
