/*
 * Holds world generation settings. Once Initialize runs, it also holds the generator, the scene, a
 * System.Random seeded from Seed so that equal seeds give equal sequences, and the terrain count
 * per axis.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    public class WorldGenerationContext : IXNORENBehaviour
    {
        public System.Random Rng;
        public int Seed = 1337;
        public int WorldDimensions = 2048;
        public int TerrainResolution = 2;
        public int SegmentDimensions = 128;
        public float MinimumTerrainHeight = -10;
        public float MaximumTerrainHeight = 200;
        public string DefaultRegion;
        public bool GenerateDegubOutputTextures = false;
        public WorldGenerator WorldGenerator { get; private set; }
        public Scene CurrentScene;
        public Material ScaleAndBlendMaterial;
        public int TerrainsPerDimension { get; private set; }

        public void Initialize(WorldGenerator generator, Scene currentScene)
        {
            WorldGenerator = generator;
            Rng = new System.Random(Seed);
            CurrentScene = currentScene;
            // Integer division gives 2048 / 128 = 16 terrains per axis, and any remainder is
            // dropped, so 2000 / 128 = 15.
            TerrainsPerDimension = WorldDimensions / SegmentDimensions;
        }

        private static List<string> AllRegionIds => EditorAddressableList.RegionIds;

        /// <summary>
        /// True when the region id list holds no entries.
        /// </summary>
        private static bool RegionIdsNotLoaded => AllRegionIds.Count == 0;
    }
}
