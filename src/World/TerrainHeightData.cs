using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.SaveLoad.SaveObjects;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class TerrainHeightData : ISaveable<TerrainHeightDataSection>
    {
        /// <summary>
        /// Set by every height write and cleared by OnSave; a save that is not a world
        /// generation save skips tiles that have not changed.
        /// </summary>
        private bool WasUpdated;

        /// <summary>
        /// Number of pixels offset for smooth steepness calculations.
        /// If you get weird rift looking lines in the steepness map, you
        /// might want to consider increasing the offset by 1. This is
        /// especially true if you decrease the smoothing iterations.
        /// </summary>
        private const int SampleOffset = 2;

        /// <summary>
        /// The terrain segment that contains this data.
        /// </summary>
        public TerrainSegment Parent { get; private set; }

        /// <summary>
        /// Dimensions of each first and second dimension.
        /// </summary>
        public int Dimensions { get; private set; }

        /// <summary>
        /// The x-axis index used to retrieve this terrain from ITerrainGrid[..., ...]
        /// </summary>
        public int SegmentIndexX { get; private set; }

        /// <summary>
        /// The z-axis index used to retrieve this terrain from ITerrainGrid[..., ...]
        /// </summary>
        public int SegmentIndexZ { get; private set; }

        /// <summary>
        /// Local height map values.
        /// To get the world height, just add the terrain's MinMax.y to
        /// the local height map [0..1] and multiply that value by the
        /// Terrains height scale (Terrain.TerrainData.Height) to convert
        /// that local value to world units.
        /// 
        /// Note that these values are normalized from 0..1 to make save/load
        /// easier and to work with a montage of shaders.
        /// </summary>
        public float[,] LocalHeightMap { get; private set; }

        /// <summary>
        /// Steepness values based on the current height map.
        /// These values are only updated manually when heights change.
        /// Use BuildSteepnessMap() to update the steepness map.
        /// </summary>
        public float[,] LocalSteepnessMap { get; private set; }

        public TerrainHeightData(TerrainSegment parent, int dimensions, int segmentIndexX, int segmentIndexZ)
        {
            this.Parent = parent;
            this.Dimensions = dimensions;
            this.SegmentIndexX = segmentIndexX;
            this.SegmentIndexZ = segmentIndexZ;
            LocalHeightMap = new float[Dimensions, Dimensions];
            LocalSteepnessMap = new float[Dimensions, Dimensions];
        }

        public void BuildSteepnessMap()
        {
            for (int y = 0; y < Dimensions; y++)
            {
                for (int x = 0; x < Dimensions; x++)
                {
                    // Samples SampleOffset cells away on each side, reaching into neighbouring
                    // tiles through the grid near the edges, which smooths the slope across tile
                    // borders.
                    float hL = GetHeightOverflow(x - SampleOffset, y);
                    float hR = GetHeightOverflow(x + SampleOffset, y);
                    float hD = GetHeightOverflow(x, y + SampleOffset);
                    float hU = GetHeightOverflow(x, y - SampleOffset);
                    
                    // The 2.0 vertical term weighs the height difference over four cells, so with
                    // this offset the map is flatter than a one-cell difference would give.
                    var normal = new Vector3(hL - hR, 2.0f, hD - hU).normalized;

                    // Tri-Planar value normals are (0, 1, 0), while walls
                    // closer to (0, 0, 1). We want the inverse of this,
                    // and we want to store it in a heightmap, so we invert it.
                    LocalSteepnessMap[x, y] = 1f - normal.y;
                }
            }
        }

        public void SetHeight(int x, int y, float height)
        {
            LocalHeightMap[x, y] = height;
            WasUpdated = true;
        }

        public void SetHeights(int xOffset, int zOffset, float[,] heights)
        {
            // The copy is clamped to the tile, so any part of the source past the edge is dropped
            // without an error.
            int x = Mathf.Min(Dimensions, xOffset + heights.GetLength(0));
            int z = Mathf.Min(Dimensions, zOffset + heights.GetLength(1));

            for (int i = zOffset; i < z; i++)
            {
                for (int j = xOffset; j < x; j++)
                {
                    LocalHeightMap[j, i] = heights[j - xOffset, i - zOffset];
                }
            }

            WasUpdated = true;
        }

        /// <summary>
        /// Inserts from the center of the source height map everything that fits in the terrain.
        /// </summary>
        public void SetAllHeights(float[,] source, int sourceXOffset, int sourceZOffset)
        {
            for (int y = 0; y < Dimensions; y++)
            {
                for (int x = 0; x < Dimensions; x++)
                {
                    // The source must hold at least Dimensions cells past each offset, or the read
                    // goes out of range.
                    LocalHeightMap[x, y] = source[sourceXOffset + x, sourceZOffset + y];
                }
            }

            WasUpdated = true;
        }

        public float GetHeight01(int x, int z)
        {
            return LocalHeightMap[x, z];
        }

        /// <summary>
        /// Returns the world height from the local height map.
        /// </summary>
        public float GetHeight(int x, int z)
        {
            // Multiplies by MaxHeight instead of the height range, the same as
            // TerrainGrid.GetHeight.
            return LocalHeightMap[x, z] * Parent.MaxHeight + Parent.MinHeight;
        }

        public float GetHeightClamped(int x, int z)
        {
            x = Mathf.Clamp(x, 0, Dimensions - 1);
            z = Mathf.Clamp(z, 0, Dimensions - 1);
            return LocalHeightMap[x, z];
        }

        public float GetHeightOverflow01(int x, int z)
        {
            if (x >= 0 && x < Dimensions && z >= 0 && z < Dimensions)
            {
                return LocalHeightMap[x, z];
            }

            // Converts a local index past the tile edge into a world coordinate so the grid can
            // read the neighbouring tile.
            int cx = Dimensions * Parent.TerrainGridIndexX;
            int cy = Dimensions * Parent.TerrainGridIndexZ;

            return Parent.Parent.GetHeight01(cx + x, cy + z);
        }

        /// <summary>
        /// Returns the world height of the local height map. 
        /// Should only be called in special cases to allow for overflow.
        /// </summary>
        public float GetHeightOverflow(int x, int z)
        {
            if (x >= 0 && x < Dimensions && z >= 0 && z < Dimensions)
            {
                return GetHeight(x, z);
            }

            int cx = Dimensions * Parent.TerrainGridIndexX;
            int cy = Dimensions * Parent.TerrainGridIndexZ;

            return Parent.Parent.GetHeight(cx + x, cy + z);
        }

        public float[,] GetHeights(int xOffset, int zOffset, int width, int height)
        {
            int x = Mathf.Min(Dimensions, xOffset + width);
            int z = Mathf.Min(Dimensions, zOffset + height);

            // The result always has the requested size; cells that fall past the tile edge stay 0.
            var heights = new float[width, height];

            for (int i = zOffset; i < z; i++)
            {
                for (int j = xOffset; j < x; j++)
                {
                    heights[j - xOffset, i - zOffset] = LocalHeightMap[j, i];
                }
            }

            return heights;
        }

        public float GetSteepness01(int x, int z)
        {
            return LocalSteepnessMap[x, z];
        }

        /// <summary>
        /// Gets the steepness at a given terrain coordinate and converts/returns it in degrees.
        /// </summary>
        public float GetSteepnessEuler(int x, int z)
        {
            // Steepness is one minus the cosine of the slope angle, so the angle is recovered with acos.
            return Mathf.Acos(Mathf.Clamp01(1f - GetSteepness01(x, z))) * Mathf.Rad2Deg;
        }

        #region ISaveable Implementation

        public void OnSave(TerrainHeightDataSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // A world generation save always writes; other actions write only when heights changed
            // since the last save.
            if (saveAction != SaveAction.WorldGeneration && !WasUpdated)
            {
                return;
            }

            using (new TimedSection())
            {
                saveSection.Dimensions = Dimensions;
                saveSection.SegmentIndexX = SegmentIndexX;
                saveSection.SegmentIndexZ = SegmentIndexZ;
                // The data id is built from the tile indices, so each tile in a scene writes its
                // own entry.
                saveSection.LocalHeightmap = new SaveableFloatArray(data: LocalHeightMap, slot: slot, sceneId: sceneId, name: $"TerrainHeightData_{SegmentIndexX}_{SegmentIndexZ}");
                saveSection.LocalHeightmap.OnSave();
                WasUpdated = false;
            }
        }

        public void OnLoad(TerrainHeightDataSection saveSection, int slot, string sceneId)
        {
            Dimensions = saveSection.Dimensions;
            if (LocalHeightMap.GetLength(0) != Dimensions || LocalHeightMap.GetLength(1) != Dimensions)
            {
                LocalHeightMap = new float[Dimensions, Dimensions];
                LocalSteepnessMap = new float[Dimensions, Dimensions];
            }
            SegmentIndexX = saveSection.SegmentIndexX;
            SegmentIndexZ = saveSection.SegmentIndexZ;
            saveSection.LocalHeightmap.OnLoad();
            // Loaded heights are copied into the existing map, so a saved array larger than the
            // map is cut to fit.
            SetHeights(0, 0, saveSection.LocalHeightmap.Data);
        }

        #endregion
    }
}
