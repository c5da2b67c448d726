/*
 * Manages a square world split into a TerrainsPerDimension by TerrainsPerDimension grid of terrain
 * tiles. It turns world sample coordinates into a tile plus a local index, so height, steepness
 * and normal queries can reach across tiles. Tiles start as NullTerrainSegment placeholders and
 * become TerrainSegment instances when heights are written or a save needs them. Height writes run
 * as UpdateHeightDataJob instances on the GameManager thread queue, each remapping and copying its
 * tile's region of one shared source array. Mesh rebuilds in SyncTerrainData are split into a step
 * before, a step inside and a step after those jobs, with Threads.Sync between them; OnSave and
 * OnLoad write and restore the grid layout and hand each tile its own save section.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace IXNOREN.World
{
    /// <summary>
    /// Owns the tile array and the world-wide height range; each segment gets this grid as its
    /// parent so it can read heights beyond its own edges.
    /// </summary>
    public sealed class TerrainGrid : ISaveable<TerrainGridSection>
    {
        /// <summary>
        /// Indexed [x, z] by tile, not by world sample. It is filled with placeholders by
        /// InitializeTerrainSegments, and a slot is swapped for a TerrainSegment by either
        /// UpdateHeightData overload or by OnLoad.
        /// </summary>
        private ITerrainSegment[,] TerrainSegments;

        /// <summary>
        /// Dimensions of the entire world.
        /// X/Z dimensions in this case.
        /// </summary>
        public int WorldDimensions { get; private set; }

        /// <summary>
        /// Number of grid terrain tiles per dimension.
        /// For example, a value of 3 would result in a 3x3 grid.
        /// </summary>
        public int TerrainsPerDimension { get; private set; }

        /// <summary>
        /// Dimensions of a single terrain tile.
        /// Should be a base 2 number, like 1024 or 16384.
        /// Must be a multiple of TerrainGrid.WorldDimensions.
        /// </summary>
        public int TerrainSegmentDimensions { get; private set; }

        /// <summary>
        /// Minimum allowed terrain height.
        /// </summary>
        public float MinHeight { get; private set; }

        /// <summary>
        /// Maximum allowed terrain height.
        /// </summary>
        public float MaxHeight { get; private set; }

        /// <summary>
        /// Replaced by: TerrainGrid.MaxHeight
        /// </summary>
        public float HeightScale { get; private set; }

        /// <summary>
        /// Parent GameObject to keep the hierarchy clean.
        /// </summary>
        public GameObject TerrainHolderGo { get; private set; }

        /// <summary>
        /// Dynamic texture that represents where certain components
        /// can spawn, such as decals (we don't want decorative decals
        /// floating in the air.
        /// </summary>
        public DynamicTerrainTexture DetailBlockerMap { get; private set; }

        /// <summary>
        /// Constructor to help fulfill interface requirements.
        /// </summary>
        public TerrainGrid() { }

        public TerrainGrid(int worldDimensions, int terrainsPerDimension, float minHeight, float maxHeight)
        {
            // WorldDimensions is counted in height samples, and the whole code treats one world
            // unit as one sample.
            this.WorldDimensions = worldDimensions;
            // Forcing at least one tile keeps the division below and every grid loop from dividing
            // by zero or running empty.
            this.TerrainsPerDimension = Math.Max(terrainsPerDimension, 1);
            // Integer division drops any remainder; for example, 4096 with 3 tiles gives 1365 per
            // tile, leaving a one-sample strip that belongs to no whole tile.
            this.TerrainSegmentDimensions = worldDimensions / this.TerrainsPerDimension;
            this.MinHeight = minHeight;
            // Forcing MaxHeight to be at least MinHeight + 1 makes HeightScale at least 1, so
            // WorldHeightTo01 and Delta01 never divide by zero.
            this.MaxHeight = Mathf.Max(minHeight + 1, maxHeight);

            // Runs last because Initialize reads the dimensions and height range set above.
            this.Initialize();
        }

        /// <summary>
        /// Initializes the terrain grid.
        /// </summary>
        public void Initialize()
        {
            // HeightScale is derived here, not in the constructor, so OnLoad recomputes it from
            // the restored range; with MinHeight -100 and MaxHeight 300 it is 400.
            this.HeightScale = this.MaxHeight - this.MinHeight;
            // A new holder object is created on each call, including the one made by OnLoad.
            this.TerrainHolderGo = new GameObject("TerrainGrid");

            // Packs the grid layout into one global vector so shaders can read it as x = world
            // size, y = tile size, z = min height and w = max height.
            Shader.SetGlobalVector("_WorldDimensions", new Vector4(
                WorldDimensions,
                TerrainSegmentDimensions,
                MinHeight,
                MaxHeight
            ));

            // Must follow the property setup, since the tile array size comes from
            // TerrainsPerDimension.
            InitializeTerrainSegments();
        }

        /// <summary>
        /// Initializes all terrain segments using default values.
        /// Only sets up the area to prevent NRE. Must be generated
        /// via noise, or set to an empty value via Erase(...) to fully
        /// initialize.
        /// </summary>
        private void InitializeTerrainSegments()
        {
            // Existing tiles are kept on a second Initialize, unless a reload brings a different
            // TerrainsPerDimension.
            if (TerrainSegments != null && TerrainSegments.GetLength(0) == TerrainsPerDimension) return;
            // The outer index is x and the inner is z, which matches every other [x, z] access in
            // this class.
            TerrainSegments = new ITerrainSegment[TerrainsPerDimension, TerrainsPerDimension];

            for (int y = 0; y < TerrainsPerDimension; y++)
            {
                for (int x = 0; x < TerrainsPerDimension; x++)
                {
                    // Placeholders only keep calls from hitting null; a real TerrainSegment
                    // replaces a slot when heights arrive.
                    TerrainSegments[x, y] = new NullTerrainSegment
                    (
                        parent: this,
                        dimensions: TerrainSegmentDimensions,
                        minHeight: MinHeight,
                        maxHeight: MaxHeight,
                        gridIndexX: x,
                        gridIndexZ: y
                    );
                }
            }
        }

        /// <summary>
        /// Re-applies the terrain texture and collider for a given terrain tile.
        /// </summary>
        public void RebuildTerrainSegment(float worldX, float worldZ)
        {
            // With clamp off, a position outside the world yields null, and a placeholder fails
            // the type test as well; either case returns without doing anything.
            if (GetTerrainByPosition(worldX, worldZ, false) is not TerrainSegment terrain)
            {
                return;
            }

            terrain.SyncTerrainData();
        }

        /// <summary>
        /// Re-applies the terrain texture and collider for a given terrain tile.
        /// </summary>
        public void RebuildTerrainSegment(int indexX, int indexZ)
        {
            // The index lookup clamps by default, so an out-of-range index rebuilds the nearest
            // edge tile rather than nothing.
            if (GetTerrainByIndex(indexX, indexZ) is not TerrainSegment terrain)
            {
                return;
            }

            terrain.SyncTerrainData();
        }

        /// <summary>
        /// Re-applies the terrain texture and collider for each terrain tile.
        /// </summary>
        public void RebuildTerrainSegments()
        {
            // Unlike the single-tile overloads, this only syncs TerrainSegment tiles whose
            // IsMeshDirty flag is set.
            var terrains = TerrainSegments;
            var upperBounds = terrains.GetUpperBound(0);
            var lowerBounds = terrains.GetUpperBound(1);

            for (int i = terrains.GetLowerBound(0); i <= upperBounds; i++)
            {
                for (int j = terrains.GetLowerBound(1); j <= lowerBounds; j++)
                {
                    if (terrains[i, j] is not TerrainSegment item)
                    {
                        continue;
                    }

                    if (item.IsMeshDirty)
                    {
                        item.SyncTerrainData();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the terrain data by the provided grid index.
        /// </summary>
        public ITerrainSegment GetTerrainByIndex(int x, int z, bool clamp = true)
        {
            // With clamp off, an index outside the grid returns null; with clamp on, it snaps to
            // the nearest edge tile, so (-1, 5) in a 3-tile grid returns tile (0, 2).
            if (clamp == false && (x < 0 || x >= this.TerrainsPerDimension ||
                z < 0 || z >= this.TerrainsPerDimension))
            {
                return null;
            }

            x = Mathf.Clamp(x, 0, this.TerrainsPerDimension - 1);
            z = Mathf.Clamp(z, 0, this.TerrainsPerDimension - 1);
            return TerrainSegments[x, z];
        }

        /// <summary>
        /// Loads the terrain data by the provided world position.
        /// </summary>
        public ITerrainSegment GetTerrainByPosition(float x, float z, bool clamp = true)
        {
            // The upper bound is exclusive, so x == WorldDimensions counts as outside the world.
            if (clamp == false && (x < 0f || x >= this.WorldDimensions ||
                z < 0f || z >= this.WorldDimensions))
            {
                return null;
            }

            // Clamping to WorldDimensions - 1 keeps the division below at or under the last
            // sample; negative positions map to tile 0.
            x = Mathf.Clamp(x, 0f, this.WorldDimensions - 1);
            z = Mathf.Clamp(z, 0f, this.WorldDimensions - 1);

            // World units map straight to samples; with 1024-unit tiles, x = 2500 falls in tile 2.
            // A position in the strip past the last whole tile gets the edge tile.
            int xi = (int)x / this.TerrainSegmentDimensions;
            int yi = (int)z / this.TerrainSegmentDimensions;

            return GetTerrainByIndex(xi, yi);
        }

        /// <summary>
        /// Loads the terrain data by the provided world position.
        /// </summary>
        public ITerrainSegment GetTerrainByPosition(Vector3 position, bool clamp = true)
        {
            return this.GetTerrainByPosition(position.x, position.z, clamp);
        }

        /// <summary>
        /// Loads all terrain grid components and returns them in a single list.
        /// This is useful when needing all terrains for converting into jobs.
        /// </summary>
        /// <returns>A list of all terrain grid components.</returns>
        public List<ITerrainSegment> GetTerrains()
        {
            // Tiles are added in array order, x outer and z inner, and placeholders are included.
            var result = new List<ITerrainSegment>();
            var terrains = this.TerrainSegments;
            var upperBounds = terrains.GetUpperBound(0);
            var lowerBounds = terrains.GetUpperBound(1);

            for (int i = terrains.GetLowerBound(0); i <= upperBounds; i++)
            {
                for (int j = terrains.GetLowerBound(1); j <= lowerBounds; j++)
                {
                    var item = terrains[i, j];
                    result.Add(item);
                }
            }

            return result;
        }

        public List<ITerrainSegment> GetTerrains(Bounds bounds)
        {
            // Capacity is reserved for every tile, so the list never grows even when all tiles
            // intersect.
            var result = new List<ITerrainSegment>(this.TerrainsPerDimension * this.TerrainsPerDimension);

            for (int z = 0; z < this.TerrainsPerDimension; z++)
            {
                for (int x = 0; x < this.TerrainsPerDimension; x++)
                {
                    // Placeholder tiles are tested as well, so they can appear in the result.
                    bool intersects = this.TerrainSegments[x, z].Bounds.Intersects(bounds);

                    if (intersects)
                    {
                        result.Add(this.TerrainSegments[x, z]);
                    }
                }
            }

            return result;
        }

        public void SetActive(bool active)
        {
            var terrains = this.TerrainSegments;
            var upperBounds = terrains.GetUpperBound(0);
            var lowerBounds = terrains.GetUpperBound(1);

            for (int i = terrains.GetLowerBound(0); i <= upperBounds; i++)
            {
                for (int j = terrains.GetLowerBound(1); j <= lowerBounds; j++)
                {
                    // Applies to placeholders too, which ActiveTerrainCount then counts.
                    terrains[i, j].Active = active;
                }
            }
        }

        public void SyncTerrainData()
        {
            // Times the whole two-pass rebuild, including the wait for the queued jobs.
            var timer = Stopwatch.StartNew();

            // These arrays carry each dirty tile's mesh and its high- and low-resolution parts
            // from the first pass into the second.
            var meshes = new TerrainMesh[this.TerrainsPerDimension, this.TerrainsPerDimension];
            var meshParts = new (CustomMesh, CustomMesh)[this.TerrainsPerDimension, this.TerrainsPerDimension];

            for (int x = 0; x < this.TerrainsPerDimension; x++)
            {
                for (int z = 0; z < this.TerrainsPerDimension; z++)
                {
                    var segment = TerrainSegments[x, z] as TerrainSegment;
                    // Only TerrainSegment tiles with a dirty heightmap are processed; placeholders
                    // and clean tiles keep default entries that the second pass never reads.
                    if (segment == null || segment.IsHeightmapDirty == false)
                    {
                        continue;
                    }

                    meshes[x, z] = segment.TerrainMesh;
                    // Part A runs here, before the job is queued; the pair it returns is the
                    // buffer that part B fills inside SyncTerrainDataJob.
                    meshParts[x, z] = meshes[x, z].RebuildPartA(segment, MaxHeight);

                    // One job per dirty tile; each job rebuilds that tile's steepness map and runs
                    // part B on the meshes from part A.
                    GameManager.Instance.Threads.EnqueueJob(new SyncTerrainDataJob
                    {
                        Segment = segment,
                        HighResolutionMesh = meshParts[x, z].Item1,
                        LowResolutionMesh = meshParts[x, z].Item2
                    });
                }
            }

            // The second pass reads the meshes the jobs filled, so it must come after this sync.
            GameManager.Instance.Threads.Sync();

            for (int x = 0; x < this.TerrainsPerDimension; x++)
            {
                for (int z = 0; z < this.TerrainsPerDimension; z++)
                {
                    var segment = TerrainSegments[x, z] as TerrainSegment;
                    // The dirty flag is cleared only in this pass, which keeps this selection the
                    // same as the first pass's, so every tile reaching RebuildPartC has parts from
                    // RebuildPartA.
                    if (segment == null || segment.IsHeightmapDirty == false)
                    {
                        continue;
                    }

                    meshes[x, z].RebuildPartC
                    (
                        high: meshParts[x, z].Item1,
                        low: meshParts[x, z].Item2
                    );

                    // Clearing the flag before the segment sync lets later calls skip this tile
                    // until its heights change again.
                    segment.IsHeightmapDirty = false;
                    segment.SyncTerrainData();
                }
            }

            timer.Stop();
            Logger.Info($"... Completed terrain data sync in {timer.ElapsedMilliseconds} ms.");
        }

        public void UpdateHeightData(float[,] heights)
        {
            // Expects heights to cover the whole grid: with 3 tiles of 1024, the tile offsets run
            // 0, 1024 and 2048, so each axis needs at least 3072 samples.
            for (int x = 0; x < this.TerrainsPerDimension; x++)
            {
                for (int z = 0; z < this.TerrainsPerDimension; z++)
                {
                    var terrain = this.TerrainSegments[x, z] as TerrainSegment;
                    if (terrain == null)
                    {
                        // Writing heights is what turns a placeholder into a real tile, created
                        // with this grid's height range and its grid index.
                        terrain = new TerrainSegment(this, this.TerrainSegmentDimensions, this.MinHeight, this.MaxHeight, x, z);
                        this.TerrainSegments[x, z] = terrain;
                    }

                    // The local range equals the world range, so the job skips its in-place remap
                    // and the caller's array is only read, which is why no copy is made here.
                    GameManager.Instance.Threads.EnqueueJob(new UpdateHeightDataJob
                    (
                        segment: terrain,
                        heights: heights,
                        localMinHeight: this.MinHeight,
                        localMaxHeight: this.MaxHeight,
                        worldMinHeight: this.MinHeight,
                        worldMaxHeight: this.MaxHeight,
                        sourceOffsetX: x * this.TerrainSegmentDimensions,
                        sourceOffsetZ: z * this.TerrainSegmentDimensions
                    ));
                }
            }

            // Returns only after the queued jobs have been synced, so heights and steepness maps
            // are ready for the caller.
            GameManager.Instance.Threads.Sync();
        }

        public bool UpdateHeightData(float[,] heights, int xOffset, int zOffset, float minHeight, float maxHeight)
        {
            // Offsets must fall on tile boundaries, because each tile is filled from a
            // tile-aligned block of the source array; with 1024-unit tiles, an offset of 1500 is
            // refused and nothing is written.
            if (xOffset % TerrainSegmentDimensions != 0 || zOffset % TerrainSegmentDimensions != 0)
            {
                Logger.Error($"Attempting to update terrain subset using invalid x and/or z " +
                    $"offset ({xOffset}, {zOffset}). Must be a multiple of {TerrainSegmentDimensions}.");
                return false;
            }

            // The jobs remap the heights in place, so they work on a copy of the caller's array.
            heights = (float[,])heights.Clone();
            // xStart and zStart are grid indices of the first tile written, while xEnd and zEnd
            // count the whole tiles that fit in the source array; any leftover rows or columns are
            // ignored.
            int xStart = xOffset / this.TerrainSegmentDimensions;
            int zStart = zOffset / this.TerrainSegmentDimensions;
            int xEnd = heights.GetLength(0) / this.TerrainSegmentDimensions;
            int zEnd = heights.GetLength(1) / this.TerrainSegmentDimensions;

            for (int x = 0; x < xEnd; x++)
            {
                for (int z = 0; z < zEnd; z++)
                {
                    // For example, with 1024-unit tiles, offset (1024, 0) and a 2048 by 2048
                    // array, x = 1 writes grid tile 2 from source columns 1024 to 2047.
                    int xIndex = x + xStart;
                    int zIndex = z + zStart;
                    // Tiles that fall outside the grid are skipped with a warning, and the method
                    // still returns true.
                    if (xIndex < 0 || xIndex >= TerrainsPerDimension || zIndex < 0 || zIndex >= TerrainsPerDimension)
                    {
                        Logger.Warning($"Attempting to update out-of-bounds terrain segment " +
                            $"({xIndex}, {zIndex}). Terrains per dimension = {TerrainsPerDimension}");
                        continue;
                    }

                    var terrain = this.TerrainSegments[xIndex, zIndex] as TerrainSegment;
                    if (terrain == null)
                    {
                        terrain = new TerrainSegment(this, this.TerrainSegmentDimensions, this.MinHeight, this.MaxHeight, xIndex, zIndex);
                        this.TerrainSegments[xIndex, zIndex] = terrain;
                    }

                    // Every job shares the one cloned array, but each job remaps only the cells of
                    // its own tile-sized block, so their writes do not overlap. The source offset
                    // is relative to the array, while the tile index adds the start offset.
                    GameManager.Instance.Threads.EnqueueJob(new UpdateHeightDataJob
                    (
                        segment: terrain,
                        heights: heights,
                        localMinHeight: minHeight,
                        localMaxHeight: maxHeight,
                        worldMinHeight: this.MinHeight,
                        worldMaxHeight: this.MaxHeight,
                        sourceOffsetX: x * this.TerrainSegmentDimensions,
                        sourceOffsetZ: z * this.TerrainSegmentDimensions
                    ));
                }
            }

            GameManager.Instance.Threads.Sync();
            return true;
        }

        public void SyncTerrainData(int x, int z)
        {
            // Clamps, so any index reaches a tile; the call goes to whatever sits in that slot,
            // placeholder or real.
            var terrain = this.GetTerrainByIndex(x, z, true);
            terrain.SyncTerrainData();
        }

        public void SyncTerrainData(float x, float z)
        {
            // Uses the clamping position lookup, so positions outside the world sync the nearest
            // edge tile.
            var terrain = this.GetTerrainByPosition(x, z);
            terrain.SyncTerrainData();
        }

        public bool IsValidTerrainCoordinate(int x, int z)
        {
            // Checks world sample coordinates against the world size, not grid indices against the
            // tile count.
            return x >= 0 && z >= 0 && x < WorldDimensions && z < WorldDimensions;
        }

        public bool IsValidTerrainPosition(float x, float z)
        {
            // The cast truncates toward zero, so x = -0.5 becomes 0 and is accepted, while x =
            // WorldDimensions - 0.5 truncates to the last valid sample.
            return IsValidTerrainCoordinate((int)x, (int)z);
        }

        public int ActiveTerrainCount()
        {
            int count = 0;
            for (int y = 0; y < TerrainsPerDimension; y++)
            {
                for (int x = 0; x < TerrainsPerDimension; x++)
                {
                    // Goes through the clamping lookup with in-range indices, so each slot is
                    // counted exactly once, placeholders included.
                    count += GetTerrainByIndex(x, y).Active ? 1 : 0;
                }
            }

            return count;
        }

        /// <summary>
        /// Converts a world height to a normalized height for heightmaps.
        /// </summary>
        public float WorldHeightTo01(float y)
        {
            // Clamps into the height range before normalizing; with MinHeight -100 and MaxHeight
            // 300, y = 100 gives 200 / 400 = 0.5, and y = 500 gives 1.
            return (Mathf.Clamp(y, MinHeight, MaxHeight) - MinHeight) / this.HeightScale;
        }

        /// <summary>
        /// Converts normalized heightmap values to world height values.
        /// </summary>
        public float Height01ToWorld(float y)
        {
            // Mathf.Lerp with a clamped fraction; with the same range, 0.5 gives 100.
            return Mathf.Lerp(MinHeight, MaxHeight, Mathf.Clamp01(y));
        }

        public void SetWorldHeight(int x, int z, float worldHeight)
        {
            // Normalizes first, because segments store heights as 0..1 values.
            this.SetHeight(x, z, this.WorldHeightTo01(worldHeight));
        }

        public void SetHeight(int x, int z, float height)
        {
            // The local index is the remainder and the tile comes from the clamping position
            // lookup; with 1024-unit tiles, x = 2500 writes local column 452 of tile 2.
            int xLocal = x % TerrainSegmentDimensions;
            int zLocal = z % TerrainSegmentDimensions;

            var terrain = GetTerrainByPosition(x, z, true);
            terrain.SetHeight(xLocal, zLocal, height);
        }

        public void SetAllHeights(float height)
        {
            var terrains = this.TerrainSegments;
            var upperBounds = terrains.GetUpperBound(0);
            var lowerBounds = terrains.GetUpperBound(1);

            for (int i = terrains.GetLowerBound(0); i <= upperBounds; i++)
            {
                for (int j = terrains.GetLowerBound(1); j <= lowerBounds; j++)
                {
                    // Sets the same value on every tile, including placeholders.
                    terrains[i, j].SetAllHeights(height);
                }
            }
        }

        public float GetHeight(int x, int z)
        {
            // Scales by MaxHeight and then adds MinHeight, the same formula as
            // TerrainHeightData.GetHeight; with MinHeight -100 and MaxHeight 300, a stored 0.5
            // returns 50.
            return GetHeight01(x, z) * MaxHeight + MinHeight;
        }

        public float GetHeight01(int x, int z)
        {
            // Splits a world sample into a grid index and a local index; with 1024-unit tiles,
            // (2500, 10) reads local (452, 10) of tile (2, 0).
            int xLocal = x % TerrainSegmentDimensions;
            int zLocal = z % TerrainSegmentDimensions;

            int xGridIndex = x / TerrainSegmentDimensions;
            int zGridIndex = z / TerrainSegmentDimensions;

            // The index lookup clamps, so grid indices past the last tile read from the edge tile.
            var terrain = GetTerrainByIndex(xGridIndex, zGridIndex);
            return terrain?.GetHeight(xLocal, zLocal) ?? MinHeight;
        }

        public float GetInterpolatedHeight(float x, float z)
        {
            // Uses the same MaxHeight and MinHeight scaling as GetHeight.
            return (GetInterpolatedHeight01(x, z) * MaxHeight) + (MinHeight);
        }

        public float GetInterpolatedHeight(int x, int z)
        {
            // The integer overload samples at the cell center by adding half a unit on each axis.
            return GetInterpolatedHeight(x + 0.5f, z + 0.5f);
        }

        public float GetInterpolatedHeight01(float x, float z)
        {
            // The four corners are the truncated sample and its +1 neighbours on x, z and both
            // axes; at (10.3, 4.8) they are (10, 4), (11, 4), (10, 5) and (11, 5).
            float a = GetHeight01((int)x, (int)z);
            float b = GetHeight01((int)(x + 1f), (int)z);
            float c = GetHeight01((int)x, (int)(z + 1f));
            float d = GetHeight01((int)(x + 1f), (int)(z + 1f));

            // The raw position and all four corners go to Interpolation.SampleBilinear, which
            // combines them into one value.
            return Interpolation.SampleBilinear(x, z, a, b, c, d);
        }

        public float GetInterpolatedHeight01(int x, int z)
        {
            return GetInterpolatedHeight01(x + 0.5f, z + 0.5f);
        }

        public float[,] GetHeights()
        {
            // The result is the full world size, and each tile's block is inserted at offsets
            // derived from its grid indices and the tile size.
            var heights = new float[WorldDimensions, WorldDimensions];

            for (int z = 0; z < TerrainsPerDimension; z++)
            {
                for (int x = 0; x < TerrainsPerDimension; x++)
                {
                    CollectionUtils.Insert(TerrainSegments[x, z].GetHeights(), heights,
                        z * TerrainSegmentDimensions,
                        x * TerrainSegmentDimensions);
                }
            }

            return heights;
        }

        public float GetSteepness(int x, int z)
        {
            int xLocal = x % TerrainSegmentDimensions;
            int zLocal = z % TerrainSegmentDimensions;

            // Uses the clamping position lookup for the tile and the remainder for the local
            // index, and returns degrees.
            var terrain = GetTerrainByPosition(x, z);
            return terrain.GetSteepnessEuler(xLocal, zLocal);
        }

        public float GetSteepness01(int x, int z)
        {
            int xLocal = x % TerrainSegmentDimensions;
            int zLocal = z % TerrainSegmentDimensions;

            // Same lookup as GetSteepness, but returns the stored 0..1 steepness value.
            var terrain = GetTerrainByPosition(x, z);
            return terrain.GetSteepness01(xLocal, zLocal);
        }

        public float GetSteepnessClamped(int x, int z)
        {
            // Clamping to the world edges lets the kernels below sample past the border; at x = 0
            // with offset 1, the left column repeats the centre column.
            x = Math.Clamp(x, 0, WorldDimensions - 1);
            z = Math.Clamp(z, 0, WorldDimensions - 1);
            return GetSteepness(x, z);
        }

        /// <summary>
        /// Calculates average steepness using a 3x3 matrix centered at (x, y) using an offset.
        /// </summary>
        public float GetAverageSteepness(int x, int z, int offset = 1)
        {
            // The offset sets the spacing of the nine samples; with offset 2, the samples sit two
            // units apart around (x, z), and there are still nine of them.
            float a = GetSteepnessClamped(x - offset, z - offset);
            float b = GetSteepnessClamped(x + 0, z - offset);
            float c = GetSteepnessClamped(x + offset, z - offset);
            float d = GetSteepnessClamped(x - offset, z + 0);
            float e = GetSteepnessClamped(x + 0, z + 0);
            float f = GetSteepnessClamped(x + offset, z + 0);
            float g = GetSteepnessClamped(x - offset, z + offset);
            float h = GetSteepnessClamped(x + 0, z + offset);
            float i = GetSteepnessClamped(x + offset, z + offset);

            float steepness = a + b + c + d + e + f + g + h + i;
            // 0.111111 approximates 1/9, the mean of the nine samples.
            return steepness * 0.111111f; // average
        }

        /// <summary>
        /// Returns the maximum steepness in the 3x3 kernel centered on (x, y) using an offset.
        /// </summary>
        public float GetMaxSteepness(int x, int z, int offset = 1)
        {
            // Samples the same nine clamped points as GetAverageSteepness.
            float a = GetSteepnessClamped(x - offset, z - offset);
            float b = GetSteepnessClamped(x + 0, z - offset);
            float c = GetSteepnessClamped(x + offset, z - offset);
            float d = GetSteepnessClamped(x - offset, z + 0);
            float e = GetSteepnessClamped(x + 0, z + 0);
            float f = GetSteepnessClamped(x + offset, z + 0);
            float g = GetSteepnessClamped(x - offset, z + offset);
            float h = GetSteepnessClamped(x + 0, z + offset);
            float i = GetSteepnessClamped(x + offset, z + offset);

            // The nested Max calls reduce the nine samples to the largest.
            return Mathf.Max(a, Mathf.Max(b, Mathf.Max(c, Mathf.Max(d, Mathf.Max(e, Mathf.Max(f, Mathf.Max(g, Mathf.Max(h, i))))))));
        }

        /// <summary>
        /// Returns the minimum steepness in the 3x3 kernel centered on (x, y) using an offset.
        /// </summary>
        public float GetMinSteepness(int x, int z, int offset = 1)
        {
            float a = GetSteepnessClamped(x - offset, z - offset);
            float b = GetSteepnessClamped(x + 0, z - offset);
            float c = GetSteepnessClamped(x + offset, z - offset);
            float d = GetSteepnessClamped(x - offset, z + 0);
            float e = GetSteepnessClamped(x + 0, z + 0);
            float f = GetSteepnessClamped(x + offset, z + 0);
            float g = GetSteepnessClamped(x - offset, z + offset);
            float h = GetSteepnessClamped(x + 0, z + offset);
            float i = GetSteepnessClamped(x + offset, z + offset);

            // The nested Min calls reduce the nine samples to the smallest.
            return Mathf.Min(a, Mathf.Min(b, Mathf.Min(c, Mathf.Min(d, Mathf.Min(e, Mathf.Min(f, Mathf.Min(g, Mathf.Min(h, i))))))));
        }

        public float[,] GetAllSteepness()
        {
            // Fills one value per world sample, indexed [x, z], making WorldDimensions squared
            // lookups.
            var steepness = new float[WorldDimensions, WorldDimensions];

            for (int z = 0; z < WorldDimensions; z++)
            {
                for (int x = 0; x < WorldDimensions; x++)
                {
                    // Uses the degree form; GetAllSteepness01 below stores the 0..1 form instead.
                    steepness[x, z] = GetSteepness(x, z);
                }
            }

            return steepness;
        }

        public float[,] GetAllSteepness01()
        {
            var steepness = new float[WorldDimensions, WorldDimensions];

            for (int z = 0; z < WorldDimensions; z++)
            {
                for (int x = 0; x < WorldDimensions; x++)
                {
                    steepness[x, z] = GetSteepness01(x, z);
                }
            }

            return steepness;
        }

        public Vector3 GetWorldPosition(float x, float z)
        {
            // Height is read at the truncated sample, while the returned x and z keep the caller's
            // fractional values.
            float y = GetHeight((int)x, (int)z);
            return new Vector3(x, y, z);
        }

        public void StitchAll()
        {
        }

        /// <summary>
        /// Stitches the provided terrain segment to any touching neighbors.
        /// </summary>
        public void Stitch(int terrainIndexX, int terrainIndexZ)
        {
            // Stitch Left to Right
            if (terrainIndexX < TerrainsPerDimension - 1)
            {
                // In every stitched pair, the right or upper tile is the source and the left or
                // lower tile is written, so this tile's own edge takes its neighbour's values
                // here, while in the two calls below the neighbour's edge takes this tile's
                // values.
                StitchLeftToRight(TerrainSegments[terrainIndexX, terrainIndexZ], TerrainSegments[terrainIndexX + 1, terrainIndexZ]);
            }

            // Stitch Bottom to Top
            if (terrainIndexZ < TerrainsPerDimension - 1)
            {
                StitchBottomToTop(TerrainSegments[terrainIndexX, terrainIndexZ], TerrainSegments[terrainIndexX, terrainIndexZ + 1]);
            }

            // Stitch Right to Left
            if (terrainIndexX > 0)
            {
                StitchLeftToRight(TerrainSegments[terrainIndexX - 1, terrainIndexZ], TerrainSegments[terrainIndexX, terrainIndexZ]);
            }

            // Stitch Top to Bottom
            if (terrainIndexZ > 0)
            {
                StitchBottomToTop(TerrainSegments[terrainIndexX, terrainIndexZ - 1], TerrainSegments[terrainIndexX, terrainIndexZ]);
            }
        }

        private void StitchLeftToRight(ITerrainSegment left, ITerrainSegment right)
        {
            // Reads the right tile's first column (x = 0) across TerrainSegmentDimensions + 1 rows
            // and writes it into the left tile starting at column TerrainSegmentDimensions.
            var overlappedHeights = right.GetHeights(0, 0, 1, TerrainSegmentDimensions + 1);
            left.SetHeights(TerrainSegmentDimensions, 0, overlappedHeights);
        }

        private void StitchBottomToTop(ITerrainSegment bottom, ITerrainSegment top)
        {
            // Reads the top tile's first row (z = 0) across TerrainSegmentDimensions + 1 columns
            // and writes it into the bottom tile starting at row TerrainSegmentDimensions.
            var overlappedHeights = top.GetHeights(0, 0, TerrainSegmentDimensions + 1, 1);
            bottom.SetHeights(0, TerrainSegmentDimensions, overlappedHeights);
        }

        public Vector3 CalculateSurfaceNormal(int x, int z)
        {
            // At the world edges, a neighbour that would fall outside is replaced by the centre
            // sample itself, giving a one-sided difference there.
            float hL = GetHeight(x > 0 ? x - 1 : x, z);
            float hR = GetHeight(x < WorldDimensions - 1 ? x + 1 : x, z);
            float hD = GetHeight(x, z > 0 ? z - 1 : z);
            float hU = GetHeight(x, z < WorldDimensions - 1 ? z + 1 : z);

            // A central difference across two samples, hence the 2.0 on y; on flat ground hL == hR
            // and hD == hU, so the normal is (0, 1, 0).
            return new Vector3(hL - hR, 2.0f, hD - hU).normalized;
        }

        /// <summary>
        /// Converts the provided delta value (Heightmap[x, z]) to a normalized 0..1 value.
        /// </summary>
        public float Delta01(float delta)
        {
            // Converts a world height difference to heightmap units; with HeightScale 400, a delta
            // of 100 gives 0.25.
            return delta / HeightScale;
        }

        #region ISaveable Implementation

        public void OnSave(TerrainGridSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // The timed section is disposed when the method returns, so it covers the whole save.
            using var saveTimer = new TimedSection(nameof(TerrainGrid) + $".{nameof(OnSave)}");

            // Grid layout is written only on a world generation save, while tiles below are saved
            // for every action. Other actions need a section that already has its TerrainSegments
            // array.
            if (saveAction == SaveAction.WorldGeneration)
            {
                saveSection.WorldDimensions = WorldDimensions;
                saveSection.TerrainsPerDimension = TerrainsPerDimension;
                saveSection.TerrainDimensions = TerrainSegmentDimensions;
                saveSection.MinHeight = MinHeight;
                saveSection.MaxHeight = MaxHeight;

                // Keeps an existing tile section array and only allocates one when none exists.
                saveSection.TerrainSegments = saveSection.TerrainSegments ?? new TerrainSegmentSection[TerrainsPerDimension, TerrainsPerDimension];
            }
            
            for (int z = 0; z < TerrainsPerDimension; z++)
            {
                for (int x = 0; x < TerrainsPerDimension; x++)
                {
                    // Each slot goes through SaveUtils.InstantiateSection before the tile writes
                    // into it, so the tile always receives the section stored back here.
                    saveSection.TerrainSegments[x, z] = SaveUtils.InstantiateSection(saveSection.TerrainSegments[x, z]);
                    // Tiles decide for themselves what to write; TerrainHeightData, for example,
                    // skips unchanged heights on saves other than world generation.
                    TerrainSegments[x, z].OnSave(saveSection.TerrainSegments[x, z], slot, sceneId, saveAction);
                }
            }
        }

        public void OnLoad(TerrainGridSection saveSection, int slot, string sceneId)
        {
            // The layout must be restored before Initialize, which derives HeightScale, the shader
            // vector and the tile array size from it.
            WorldDimensions = saveSection.WorldDimensions;
            TerrainsPerDimension = saveSection.TerrainsPerDimension;
            TerrainSegmentDimensions = saveSection.TerrainDimensions;
            MinHeight = saveSection.MinHeight;
            MaxHeight = saveSection.MaxHeight;

            // Initialize keeps the existing tiles when the tile count matches and otherwise
            // rebuilds the array with placeholders.
            Initialize();

            for (int y = 0; y < TerrainsPerDimension; y++)
            {
                for (int x = 0; x < TerrainsPerDimension; x++)
                {
                    var terrain = TerrainSegments[x, y];
                    // The saved section array is expected to be at least TerrainsPerDimension on
                    // each axis, since it is indexed with the same [x, y] as the tiles.
                    var terrainSection = saveSection.TerrainSegments[x, y];

                    // Instantiate any non-serialized fields by setting the terrain segment.
                    if (terrain.SegmentType != terrainSection.SegmentType)
                    {
                        // A slot whose type differs from the saved one is replaced with a new
                        // TerrainSegment before loading, so the saved data is loaded into a real
                        // segment.
                        TerrainSegments[x, y] = new TerrainSegment(this);
                    }
                    
                    TerrainSegments[x, y].OnLoad(terrainSection, slot, sceneId);
                    // Every loaded tile is turned on, whatever its state before the load.
                    TerrainSegments[x, y].Active = true;
                }
            }

            StitchAll();
            // Rebuilds meshes for every loaded tile whose heightmap is flagged dirty.
            SyncTerrainData();
        }

        #endregion

        /// <summary>
        /// A job that will convert the heights array to work with
        /// the provided local and world height restrictions.
        /// </summary>
        private sealed class UpdateHeightDataJob : JobBase
        {
            /// <summary>
            /// The tile that receives the copied heights and then rebuilds its steepness map.
            /// </summary>
            public TerrainSegment Segment;

            /// <summary>
            /// The source array, shared by every job from one call; the remap below writes into it
            /// in place.
            /// </summary>
            public float[,] Heights;

            /// <summary>
            /// LocalMinHeight and LocalMaxHeight give the range the source values describe, while
            /// WorldMinHeight and WorldMaxHeight give the grid's range; equal ranges skip the
            /// remap.
            /// </summary>
            public float LocalMinHeight;

            public float LocalMaxHeight;

            public float WorldMinHeight;

            public float WorldMaxHeight;

            /// <summary>
            /// SourceOffsetX and SourceOffsetZ locate this tile's block within the source array,
            /// not within the world.
            /// </summary>
            public int SourceOffsetX;

            public int SourceOffsetZ;

            public UpdateHeightDataJob(TerrainSegment segment, float[,] heights,
                float localMinHeight, float localMaxHeight,
                float worldMinHeight, float worldMaxHeight,
                int sourceOffsetX, int sourceOffsetZ)
            {
                Segment = segment;
                Heights = heights;
                LocalMinHeight = localMinHeight;
                LocalMaxHeight = localMaxHeight;
                WorldMinHeight = worldMinHeight;
                WorldMaxHeight = worldMaxHeight;
                SourceOffsetX = sourceOffsetX;
                SourceOffsetZ = sourceOffsetZ;
            }

            public override void Execute(CancellationToken cancellationToken)
            {
                // FloatEquals is used instead of exact equality, so a range that differs only by
                // float noise is treated as equal and left as is.
                if (MathUtils.FloatEquals(LocalMinHeight, WorldMinHeight) == false ||
                    MathUtils.FloatEquals(LocalMaxHeight, WorldMaxHeight) == false)
                {
                    TransformLocalHeightsToWorldHeights();
                }

                // Copies a Dimensions-sized block starting at the source offsets, then rebuilds
                // steepness from the new heights.
                Segment.SetAllHeights(Heights, SourceOffsetX, SourceOffsetZ);
                Segment.RebuildSteepnessMap();
            }

            /// <summary>
            /// Converts the provided heights array to values between the minimum and maximum world height. 
            /// </summary>
            private void TransformLocalHeightsToWorldHeights()
            {
                // Clamping keeps the local range inside the world range, so the normalized ends
                // below stay within 0..1.
                float clampedLocalMinHeight = Mathf.Clamp(LocalMinHeight, WorldMinHeight, WorldMaxHeight);
                float clampedLocalMaxHeight = Mathf.Clamp(LocalMaxHeight, WorldMinHeight, WorldMaxHeight);
                // With a world range of -100..300 and a local range of 0..200, the ends become
                // 0.25 and 0.75, and a source value of 0.5 maps to 0.5.
                float normalizedLocalMinHeight = (clampedLocalMinHeight - WorldMinHeight) / (WorldMaxHeight - WorldMinHeight);
                float normalizedLocalMaxHeight = (clampedLocalMaxHeight - WorldMinHeight) / (WorldMaxHeight - WorldMinHeight);

                // iMax and jMax are the last indices of the whole source array, not of this tile's
                // block.
                int iMax = Heights.GetLength(0) - 1;
                int jMax = Heights.GetLength(1) - 1;

                for (int i = 0; i < Segment.Dimensions; i++)
                {
                    for (int j = 0; j < Segment.Dimensions; j++)
                    {
                        // j walks x and i walks z, so within the block each row is remapped along
                        // x.
                        int x = j + SourceOffsetX;
                        int z = i + SourceOffsetZ;

                        // Samples on the outer border of the whole source array are set to 0
                        // instead of remapped; interior tile edges are remapped normally.
                        if (x == 0 || x == iMax || z == 0 || z == jMax)
                        {
                            Heights[x, z] = 0f;
                        }
                        else
                        {                        
                            // Mathf.Lerp clamps its fraction, so source values outside 0..1 map to
                            // the normalized ends.
                            Heights[x, z] = Mathf.Lerp(normalizedLocalMinHeight, normalizedLocalMaxHeight, Heights[x, z]);    
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A job that will sync a single terrain using multiple threads.
        /// </summary>
        private sealed class SyncTerrainDataJob : JobBase
        {
            /// <summary>
            /// Segment supplies the data for part B, and the two meshes are the buffers returned by
            /// part A for that same segment.
            /// </summary>
            public TerrainSegment Segment;

            public CustomMesh HighResolutionMesh;

            public CustomMesh LowResolutionMesh;

            public override void Execute(CancellationToken cancellationToken)
            {
                // Runs on the job queue, so each dirty tile's steepness is rebuilt before its mesh
                // part is filled.
                Segment.RebuildSteepnessMap();

                // Part B writes into the mesh parts that SyncTerrainData then passes to part C
                // once Threads.Sync has returned.
                Segment.TerrainMesh.RebuildPartB
                (
                    high: HighResolutionMesh,
                    low: LowResolutionMesh,
                    segment: Segment,
                    maxHeight: Segment.MaxHeight
                );
            }
        }
    }
}
