/*
 * Stands in for a terrain segment that holds no height data. It keeps only its grid placement,
 * size and height range, answers every height or steepness query with a constant, and drops every
 * write. Bounds are computed once in the full constructor from those values. The save hooks carry
 * the placement and range, so the same placeholder can be rebuilt after loading. The parameterless
 * constructor leaves all values at their defaults for OnLoad to fill.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;


namespace IXNOREN.World
{
    public sealed class NullTerrainSegment : ITerrainSegment, ISaveable<TerrainSegmentSection>
    {
        public TerrainSegmentType SegmentType => TerrainSegmentType.Uninitialized;
        
        public TerrainGrid Parent { get; private set; }
        public int Dimensions { get; private set; }
        
        public float MaxHeight { get; private set; }
        public float MinHeight { get; private set; }
        
        public int TerrainGridIndexX { get; private set; }
        public int TerrainGridIndexZ { get; private set; }
        
        public bool Active { get; set; }
        
        public Bounds Bounds { get; private set; }
        
        public NullTerrainSegment() { }
        
        public NullTerrainSegment(TerrainGrid parent, int dimensions, float minHeight, float maxHeight, int gridIndexX, int gridIndexZ)
        {
            Parent = parent;
            Dimensions = dimensions;
            MinHeight = minHeight;
            MaxHeight = maxHeight;
            TerrainGridIndexX = gridIndexX;
            TerrainGridIndexZ = gridIndexZ;

            // Position comes from the grid index times Dimensions, and size from Dimensions by the
            // height span; for example index 2,1 with Dimensions 64 and heights 10 to 50 gives
            // 128, 10, 64 and a size of 64, 40, 64.
            Bounds = MathUtils.CreateBounds(new Vector3(TerrainGridIndexX * Dimensions, MinHeight, TerrainGridIndexZ * Dimensions), new Vector3(Dimensions, MaxHeight - MinHeight, Dimensions));
        }

        public void SyncTerrainData() { }

        /// <summary>
        /// Accepts 0 to Dimensions-1 on each axis; with Dimensions 64, an x of 63 passes and 64
        /// fails.
        /// </summary>
        public bool IsValidTerrainCoordinate(int x, int z)
        {
            if (x < 0) return false;
            if (z < 0) return false;
            if (x >= Dimensions) return false;
            if (z >= Dimensions) return false;
            
            return true;
        }

        #region Get/Set

        public void SetHeight(int x, int z, float height) { }

        public void SetHeights(int xOffset, int zOffset, float[,] heights) { }

        public void SetAllHeights(float[,] source, int sourceXOffset, int sourceZOffset) { }

        public void SetAllHeights(float height) { }

        public float GetHeight(int x, int z)
        {
            return 0;
        }

        /// <summary>
        /// World-space queries report MinHeight, the bottom of the segment's height range, whereas
        /// the local GetHeight reports 0.
        /// </summary>
        public float GetHeightWS(float worldX, float worldZ)
        {
            return MinHeight;
        }
        
        /// <summary>
        /// Each call returns a new zero-filled array of the requested size, so callers can write
        /// into it without affecting this segment.
        /// </summary>
        public float[,] GetHeights() { return new float[Dimensions, Dimensions]; }

        public float[,] GetHeights(int x, int y, int width, int height) { return new float[width, height]; }

        public float GetSteepness01(int x, int z)
        {
            return 0;
        }

        public float GetSteepnessEuler(int x, int z)
        {
            return 0;
        }
        

        public Vector3 GetWorldPosition(float x, float z) { return new Vector3(x, MinHeight, z); }

        #endregion


        #region ISaveable

        public void OnSave(TerrainSegmentSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // Only a world generation save writes data; SegmentType is always Uninitialized.
            if (saveAction is not SaveAction.WorldGeneration) return;
            saveSection.SegmentType = SegmentType;
            saveSection.Dimension = Dimensions;
            saveSection.MinHeight = MinHeight;
            saveSection.MaxHeight = MaxHeight;
            saveSection.TerrainGridIndexX = TerrainGridIndexX;
            saveSection.TerrainGridIndexZ = TerrainGridIndexZ;
        }

        /// <summary>
        /// Reads back what OnSave writes except SegmentType, which this class fixes as
        /// Uninitialized.
        /// </summary>
        public void OnLoad(TerrainSegmentSection saveSection, int slot, string sceneId)
        {
            Dimensions = saveSection.Dimension;
            MinHeight = saveSection.MinHeight;
            MaxHeight = saveSection.MaxHeight;
            TerrainGridIndexX = saveSection.TerrainGridIndexX;
            TerrainGridIndexZ = saveSection.TerrainGridIndexZ;
        }
        
        #endregion
        

    }
}
