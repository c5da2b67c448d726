/*
 * Contract for one saveable segment of a terrain grid. It exposes its parent grid and its X and Z
 * index within it, along with its dimensions, height range and bounds. Heights can be read and
 * written per coordinate, as bulk arrays or as one constant, and queried by world position.
 * Steepness queries come as Steepness01 and SteepnessEuler, and SyncTerrainData is also exposed.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using IXNOREN.Input;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public interface ITerrainSegment : ISaveable<TerrainSegmentSection>
    {
        public TerrainSegmentType SegmentType { get; }

        public TerrainGrid Parent { get; }

        public int Dimensions { get; }

        public float MaxHeight { get; }

        public float MinHeight { get; }

        public int TerrainGridIndexX { get; }

        public int TerrainGridIndexZ { get; }

        public bool Active { get; set; }

        public Bounds Bounds { get; }
        
        public void SyncTerrainData();

        public bool IsValidTerrainCoordinate(int x, int z);

        public void SetHeight(int x, int z, float height);

        public void SetHeights(int xOffset, int zOffset, float[,] heights);

        public void SetAllHeights(float[,] source, int sourceXOffset, int sourceZOffset);

        public void SetAllHeights(float height);

        public float GetHeight(int x, int z);
        
        /// <summary>
        /// GetHeightWS takes world-space floats, while GetHeight takes integer terrain coordinates.
        /// </summary>
        public float GetHeightWS(float worldX, float worldZ);

        public float[,] GetHeights();

        public float[,] GetHeights(int x, int y, int width, int height);

        public float GetSteepness01(int x, int z);

        public float GetSteepnessEuler(int x, int z);

        public Vector3 GetWorldPosition(float x, float z);
    }
}
