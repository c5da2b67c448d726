/*
 * Holds a square world's data layers: the terrain grid, the zone and region maps, local region
 * tracking, region effects, segment streaming and navigation. Rebuild sets up a new world and
 * OnLoad restores a saved one; both recreate the child objects through Initialize. OnUpdate ticks
 * streaming, navigation and region effects on every call, and local regions only once the scene is
 * ready. It also works out, for each world cell, which terrain layer applies from the region and
 * the slope, either on the calling thread or split into threaded jobs. It answers whether a
 * position lies inside the world and is streamed into memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public class Arda : ISaveable<ArdaSection>
    {
        /// <summary>
        /// These constants are separate from the WorldDimensions property, which Rebuild or OnLoad
        /// set at runtime. The reciprocal lets callers multiply instead of divide.
        /// </summary>
        public const float WORLD_DIMENSIONS = 32768.0f;
        public const float ONE_OVER_WORLD_DIMENSIONS = 1.0f / WORLD_DIMENSIONS;
        public const float WORLD_HALF_DIMENSIONS = WORLD_DIMENSIONS / 2;
        
        public Scene Scene { get; private set; }
        
        public TerrainGrid Terrain { get; private set; }
        
        public ZoneMap ZoneMap { get; private set; }
        
        public RegionMap RegionMap { get; private set; }
        
        public LocalRegionTracker LocalRegions { get; private set; }
        
        public RegionEffectController RegionEffects { get; private set; }

        public int WorldDimensions { get; private set; }

        public int TerrainsPerDimensions { get; private set; }

        public int SegmentsPerDimension => TerrainsPerDimensions;

        /// <summary>
        /// Integer division: 4096 cells over 8 terrains gives segments of 512 cells. Any remainder
        /// is dropped.
        /// </summary>
        public int SegmentDimensions => WorldDimensions / TerrainsPerDimensions;

        public WorldEvents Events { get; }

        public WorldSegmentTracker SegmentTracker { get; private set; }

        public WaterPlane OceanPlane { get; private set; }

        public NavigationManager Navigation { get; private set; }
        
        string DefaultRegionId;

        public Arda(Scene parent)
        {
            Scene = parent;
            Events = new WorldEvents();
        }

        /// <summary>
        /// The fields are assigned before Initialize because Initialize reads them. A
        /// terrainsPerDimension of 0 would fail on the division there.
        /// </summary>
        public void Rebuild(int worldDimensions, int terrainsPerDimension, float minHeight, float maxHeight, string defaultRegionId)
        {
            Terrain = new TerrainGrid(worldDimensions, terrainsPerDimension, minHeight, maxHeight);
            WorldDimensions = worldDimensions;
            TerrainsPerDimensions = terrainsPerDimension;
            DefaultRegionId = defaultRegionId;
            Initialize();
        }

        private void Initialize()
        {
            // Side length of one segment in cells, shared by the segment tracker and navigation.
            int dimensions = WorldDimensions / TerrainsPerDimensions;
            ZoneMap = new(this);
            // The region dictionary is read from GameManager, so the region data must be loaded
            // before a rebuild or load.
            RegionMap = new(this, WorldDimensions, dimensions, 1, GameManager.Instance.Regions.RegionDictionary, DefaultRegionId);
            LocalRegions = new(this);
            RegionEffects = new(this);
            SegmentTracker = new (this, TerrainsPerDimensions, dimensions);
            Navigation = new(this, TerrainsPerDimensions, dimensions);
        }

        public void OnUpdate()
        {
            SegmentTracker?.OnUpdate();
            Navigation?.OnUpdate();
            RegionEffects?.OnUpdate();
            
            // Local region tracking waits for the scene; the other subsystems tick as soon as they
            // exist.
            if (Scene.Ready)
            {
                LocalRegions?.OnUpdate();
            }
        }

        /// <summary>
        /// The world is split into threadsPerDimension squared square jobs, each stride cells wide.
        /// With 4096 cells and 4 threads per dimension, that is 16 jobs of 1024 by 1024. Cells
        /// beyond threadsPerDimension times stride are not visited and keep key 0.
        /// </summary>
        public void GetTerrainLayerArrayAsync(int threadsPerDimension, out TerrainLayerDescriptor[,] layerMap, out List<int> uniqueLayerKeys)
        {
            layerMap = new TerrainLayerDescriptor[WorldDimensions, WorldDimensions];
            int[,] layerKeyMap = new int[WorldDimensions, WorldDimensions];
            
            var keysDictionary = new ConcurrentDictionary<int, bool>();
            var stride = WorldDimensions / threadsPerDimension;
            for (int y = 0; y < threadsPerDimension; y++)
            {
                for (int x = 0; x < threadsPerDimension; x++)
                {
                    var getTerrainLayerJob = new GetTerrainLayerArrayJob()
                    {
                        LayerKeyMap = layerKeyMap,
                        Terrain = Terrain,
                        RegionMap = RegionMap,
                        LayerManager = GameManager.Instance.Layers,
                        StartX = x * stride,
                        StartY = y * stride,
                        Dimensions = stride,
                        UniqueLayerKeys = keysDictionary
                    };

                    GameManager.Instance.Threads.EnqueueJob(getTerrainLayerJob);
                }
            }

            // Sync blocks until every job has finished, so layerKeyMap is complete before it is
            // read. Each job writes only its own square of the shared array, and the concurrent
            // dictionary gathers keys from all of them.
            GameManager.Instance.Threads.Sync();
            
            // Convert the layer keys to layer descriptors
            for (int y = 0; y < WorldDimensions; y++)
            {
                for (int x = 0; x < WorldDimensions; x++)
                {
                    // A cell with no layer still holds key 0 and is passed to GetDescriptor as 0.
                    // The serial version leaves such cells null.
                    layerMap[x, y] = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(layerKeyMap[x, y]);
                }
            }
            
            // Get the unique layers
            uniqueLayerKeys = keysDictionary.Keys.ToList();
        }
        /// <summary>
        /// Single-threaded counterpart of the method above. It runs on the calling thread and fills
        /// descriptors directly.
        /// </summary>
        public void GetTerrainLayerArray(out TerrainLayerDescriptor[,] layerMap, out List<int> uniqueLayers)
        {
            layerMap = new TerrainLayerDescriptor[WorldDimensions, WorldDimensions];
            var uniqueLayerKeys = new HashSet<int>();
            for (int y = 0; y < WorldDimensions; y++)
            {
                for (int x = 0; x < WorldDimensions; x++)
                {
                    RegionDescriptor region = RegionMap.GetRegionAt(x, y);
                    float steepness = Terrain.GetSteepness(x, y);

                    // A cell with no region, or whose region gives no layer for this slope, is
                    // skipped and stays null.
                    string layerId = region?.GetLayerId(steepness);
                    if (!string.IsNullOrEmpty(layerId))
                    {
                        int key = GameManager.Instance.Layers.LayerDictionary.GetKey(layerId);
                        layerMap[x, y] = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(layerId);
                        uniqueLayerKeys.Add(key);
                    }
                }
            }
            
            // Get the unique layers
            uniqueLayers = uniqueLayerKeys.ToList();
        }

        /// <summary>
        /// One square tile of the layer-key computation. It runs on the job system and reads only
        /// the shared terrain, region map and layer manager.
        /// </summary>
        private sealed class GetTerrainLayerArrayJob : JobBase
        {
            public int[,] LayerKeyMap;
            
            public TerrainGrid Terrain;
            
            public RegionMap RegionMap;

            public TerrainLayerManager LayerManager;

            public ConcurrentDictionary<int, bool> UniqueLayerKeys;
            
            public int StartX;

            public int StartY;

            public int Dimensions;
            
            public override void Execute(CancellationToken cancellationToken)
            {
                int endX = StartX + Dimensions;
                int endY = StartY + Dimensions;
                // Cancellation is checked once per cell; cells not reached keep key 0.
                for (int y = StartY; y < endY && !cancellationToken.IsCancellationRequested; y++)
                {
                    for (int x = StartX; x < endX && !cancellationToken.IsCancellationRequested; x++)
                    {
                        RegionDescriptor region = RegionMap.GetRegionAt(x, y);
                        float steepness = Terrain.GetSteepness(x, y);

                        string layerId = region?.GetLayerId(steepness);
                        if (!string.IsNullOrEmpty(layerId))
                        {
                            int key = LayerManager.LayerDictionary.GetKey(layerId);
                            LayerKeyMap[x, y] = key;
                            // The dictionary is used as a set; only its keys are read afterwards.
                            UniqueLayerKeys[key] = true;
                        }
                    }
                }
            }
        }

        public bool IsPositionInBounds(float x, float z)
        {
            // Half-open range: 0 is inside, WorldDimensions itself is outside.
            return x >= 0 && z >= 0 && x < WorldDimensions && z < WorldDimensions;
        }

        public bool IsPositionInMemory(float x, float z, WorldSegmentDistance distance)
        {
            // The Far tracker's segment size is used for the grid cell whatever distance is asked.
            // For example, x = 1500 with a 512-cell segment gives gridX 2.
            int gridX = (int)(x / SegmentTracker.Far.SegmentDimension);
            int gridY = (int)(z / SegmentTracker.Far.SegmentDimension);

            return SegmentTracker.Get(distance).IsSegmentInMemory(gridX, gridY);
        }

        public bool IsPositionInBoundsAndInMemory(float x, float z, WorldSegmentDistance distance)
        {
            // Bounds are checked first, so memory lookups never see out-of-world positions. A cast
            // of -10/512 would otherwise truncate to cell 0.
            return IsPositionInBounds(x, z) && IsPositionInMemory(x, z, distance);
        }
        
        /// <summary>
        /// Dimensions and the default region are written only on a world generation save. Child sections take whatever
        /// SafeSave returns for every action.
        /// </summary>
        public void OnSave(ArdaSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // The timing section ends when the using block is disposed, so it covers all three
            // child saves.
            using (new TimedSection("Arda.OnSave"))
            {
                if (saveAction == SaveAction.WorldGeneration)
                {
                    saveSection.WorldDimensions = WorldDimensions;
                    saveSection.TerrainsPerDimension = TerrainsPerDimensions;
                    saveSection.DefaultRegionId = DefaultRegionId;
                }

                saveSection.TerrainGrid = SaveUtils.SafeSave(saveSection.TerrainGrid, Terrain, slot, sceneId, saveAction);
                saveSection.ZoneMap = SaveUtils.SafeSave(saveSection.ZoneMap, ZoneMap, slot, sceneId, saveAction);
                saveSection.RegionMap = SaveUtils.SafeSave(saveSection.RegionMap, RegionMap, slot, sceneId, saveAction);
            }
        }

        public void OnLoad(ArdaSection saveSection, int slot, string sceneId)
        {
            // The dimensions are restored before Initialize, which replaces every child map with a
            // fresh one before that map loads its section.
            WorldDimensions = saveSection.WorldDimensions;
            TerrainsPerDimensions = saveSection.TerrainsPerDimension;
            DefaultRegionId = saveSection.DefaultRegionId;
            Initialize();

            // Initialize does not create Terrain, so the existing grid is reused or an empty one
            // is made before it loads.
            Terrain ??= new TerrainGrid();
            Terrain.OnLoad(saveSection.TerrainGrid, slot, sceneId);
            ZoneMap.OnLoad(saveSection.ZoneMap, slot, sceneId);
            RegionMap.OnLoad(saveSection.RegionMap, slot, sceneId);
        }
    }
}
