/*
 * Stores which region covers each integer point of a square world, split into square tiles that
 * match terrain segments, and builds terrain splat and layer maps from it. A region key is the
 * position of its id in the list taken from the region dictionary at construction; tiles store
 * keys, and saves store the id list so keys can be mapped back on load. Each tile allocates its
 * index map only on its first write and until then reads every point as the default region. Its
 * reference tracker counts how many points use each key, so segment queries need not scan pixels.
 * Writes may come from several jobs at once and are serialized per tile by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.SaveLoad;

namespace IXNOREN.World
{
	public sealed class RegionMap : ISaveable<RegionMapSection>
	{
		public Arda Parent { get; }
		public int Dimensions { get; }
		public int Resolution { get; }
		public int TileDimensions { get; }

		public string DefaultRegionId { get; }

		private RegionMapTile[,] Tiles;

		private List<string> RegionIds;
		private List<RegionDescriptor> RegionDescriptors;

		public RegionMap(Arda parent, int worldDimensions, int terrainSegmentDimensions, int resolution, RegionDictionary regions, string defaultRegion)
		{
			Parent = parent;

			TileDimensions = terrainSegmentDimensions;
			// Integer division, so any remainder is left without a tile: a world 1000 wide with
			// 256-wide segments gives 3 tiles per axis, covering 0 to 767.
			var mapTileDimensions = worldDimensions / TileDimensions;

			Dimensions = worldDimensions;
			Resolution = resolution;
			RegionIds = regions.GetAllIds();
			RegionDescriptors = new List<RegionDescriptor>(RegionIds.Count);
			Tiles = new RegionMapTile[mapTileDimensions, mapTileDimensions];

			DefaultRegionId = defaultRegion;
			// Stays at key 0 when no id matches the default name case-insensitively.
			var defaultRegionIndex = 0;

			for (var i = 0; i < RegionIds.Count; i++)
			{
				var id = RegionIds[i];
				var descriptor = regions.GetDescriptor(id);

				if (string.Equals(id, DefaultRegionId, StringComparison.OrdinalIgnoreCase))
					if (descriptor != null)
						defaultRegionIndex = i;

				descriptor.PopulateTerrainTextureIndices(parent.Scene.Systems.Layers.TerrainTextures);

				RegionDescriptors.Add(descriptor);
			}

			for (var z = 0; z < mapTileDimensions; z++)
			{
				for (var x = 0; x < mapTileDimensions; x++)
				{
					// Tiles are stored [x, z]; each gets its own reference tracker sized to the
					// region count.
					Tiles[x, z] = new RegionMapTile(this, x, z, TileDimensions, RegionIds.Count, defaultRegionIndex);
				}
			}
		}

		public int GetRegionKeyForId(string regionId)
		{
			// Linear, case-insensitive search; null, empty or unknown ids give -1, which
			// IsValidRegionKey and IsTracked both reject.
			if (string.IsNullOrEmpty(regionId))
				return -1;

			for (int i = 0; i < RegionIds.Count; i++)
				if (string.Equals(regionId, RegionIds[i], StringComparison.OrdinalIgnoreCase))
					return i;

			return -1;
		}

		public string GetRegionIdForKey(int regionKey)
		{
			if (!IsValidRegionKey(regionKey))
				return null;

			return RegionIds[regionKey];
		}

		public RegionDescriptor GetRegionForKey(int regionKey)
		{
			var regionId = GetRegionIdForKey(regionKey);

			if (string.IsNullOrEmpty(regionId))
				return null;

			// Resolves through the global region dictionary rather than the RegionDescriptors list
			// cached at construction.
			return GameManager.Instance.Regions.RegionDictionary.GetDescriptor(regionId);
		}

		public int GetRegionKeyAt(float x, float z)
		{
			// The casts truncate toward zero, so -0.7 becomes 0 before clamping.
			return GetRegionKeyAt((int)x, (int)z);
		}

		public int GetRegionKeyAt(int x, int z)
		{
			x = Clamp(x);
			z = Clamp(z);

			// The tile index is capped at the last tile, so points in the remainder strip still
			// land in a tile, with local coordinates past its edge that read as the default. With
			// Dimensions 1000 and 256-wide tiles, x = 900 gives 900 / 256 = 3, capped to 2, local
			// x 388.
			var indexX = Mathf.Min(x / TileDimensions, Tiles.GetLength(0) - 1);
			var indexZ = Mathf.Min(z / TileDimensions, Tiles.GetLength(1) - 1);
			var localX = x - indexX * TileDimensions;
			var localZ = z - indexZ * TileDimensions;

			return Tiles[indexX, indexZ].GetRegionIndexAt(localX, localZ);
		}

		/// <summary>
		/// Gets the terrain region at the specified location in terrain space
		/// </summary>
		/// <param name="x">The x-coordinate in terrain space</param>
		/// <param name="z">The z-coordinate in terrain space</param>
		/// <returns>The region descriptor</returns>
		public RegionDescriptor GetRegionAt(int x, int z)
		{
			x = Clamp(x);
			z = Clamp(z);

			var regionIndex = GetRegionKeyAt(x, z);
			// The key comes from a tile, either a stored value or the tile's default index, and
			// indexes RegionIds directly.
			return GameManager.Instance.Regions.RegionDictionary.GetDescriptor(RegionIds[regionIndex]);
		}

		public RegionDescriptor GetRegionAt(float x, float z)
		{
			return GetRegionAt((int)x, (int)z);
		}

		public void SetRegionAt(int regionKey, float x, float z)
		{
			if (!IsValidRegionKey(regionKey))
				return;

			var xi = Clamp((int)x);
			var zi = Clamp((int)z);

			SetRegion(xi, zi, regionKey);
		}

		public void SetRegionAt(int regionKey, int x, int z)
		{
			if (!IsValidRegionKey(regionKey))
				return;

			x = Clamp(x);
			z = Clamp(z);

			SetRegion(x, z, regionKey);
		}

		public void SetRegionArea(int regionKey, int xOffset, int zOffset, int width, int height)
		{
			if (!IsValidRegionKey(regionKey))
				return;

			var startX = Clamp(xOffset);
			var startZ = Clamp(zOffset);
			// Ends are exclusive and clamped to Dimensions - 1, so the loops cover [start, end)
			// inside the world.
			var endX = Clamp(xOffset + width);
			var endZ = Clamp(zOffset + height);

			for (var z = startZ; z < endZ; z++)
			{
				for (var x = startX; x < endX; x++)
				{
					SetRegion(x, z, regionKey);
				}
			}
		}

		public bool IsValidRegionKey(int regionKey)
		{
			// Keys are positions in RegionIds, so the valid range is 0 to Count - 1.
			return regionKey >= 0 && regionKey < RegionIds.Count;
		}

		private int Clamp(int v)
		{
			return Mathf.Clamp(v, 0, Dimensions - 1);
		}

		/// <summary>
		/// Callers must pass coordinates that are already clamped. A point in the strip past the
		/// last whole tile has no tile to hold it, so it is skipped and reads as the default region.
		/// </summary>
		private void SetRegion(int x, int z, int key)
		{
			// Division and remainder split the point into a tile and a local position: with
			// 256-wide tiles, x = 600 is tile 2, local 88.
			var indexX = x / TileDimensions;
			var indexZ = z / TileDimensions;
			if (indexX >= Tiles.GetLength(0) || indexZ >= Tiles.GetLength(1))
				return;
			var localX = x % TileDimensions;
			var localZ = z % TileDimensions;
			Tiles[indexX, indexZ].SetRegionIndexAt(key, localX, localZ);
		}

		public List<string> GetAllRegionIds()
		{
			// Returns a copy, so callers can change the list without changing the key order.
			return new List<string>(RegionIds);
		}

		public List<int> GetAllRegionKeys()
		{
			// Keys are 0 to Count - 1, in id order.
			var keys = new List<int>(RegionIds.Count);

			for (var i = 0; i < RegionIds.Count; i++)
				keys.Add(i);

			return keys;
		}

		public List<string> GetRegionIdsInSegment(int segmentIndexX, int segmentIndexZ)
		{
			var keys = GetRegionKeysInSegment(segmentIndexX, segmentIndexZ);
			var ids = new List<string>(keys.Count);

			foreach(var key in keys)
				ids.Add(GetRegionIdForKey(key));

			return ids;
		}

		public List<int> GetRegionKeysInSegment(int segmentIndexX, int segmentIndexZ)
		{
			// An out-of-range segment gives an empty list rather than an exception.
			if (!Check.IsInBounds(Tiles, segmentIndexX, segmentIndexZ))
				return new List<int>();

			var regionIndices = Tiles[segmentIndexX, segmentIndexZ].ReferenceTracker;

			// Set of unique region indices that exist in this terrain segment
			var regions = new HashSet<int>(RegionIds.Count);
			// A key counts as present when its tracker count is positive. A tile never written
			// still has all counts at zero, because the tracker is filled only on the first write,
			// so it yields an empty list even though every point reads as the default region.
			for (var i = 0; i < regionIndices.RegionIndices.Length; i++)
				if(regionIndices.RegionIndices[i] > 0)
					regions.Add(i);			

			return regions.ToList();
		}

		public List<string> GetRegionIdsInSegmentBlock(int startSegmentIndexX, int startSegmentIndexZ, int segmentsX, int segmentsZ)
		{
			var keys = GetRegionKeysInSegmentBlock(startSegmentIndexX, startSegmentIndexZ, segmentsX, segmentsZ);
			var ids = new List<string>(keys.Count);

			foreach (var key in keys)
				ids.Add(GetRegionIdForKey(key));

			return ids;
		}

		public List<int> GetRegionKeysInSegmentBlock(int startSegmentIndexX, int startSegmentIndexZ, int segmentsX, int segmentsZ)
		{
			var regions = new HashSet<int>(RegionIds.Count);

			// Segments outside the grid are skipped, and the set merges keys across the block, so
			// each key appears once; the list is not sorted.
			for (var x = startSegmentIndexX; x < startSegmentIndexX + segmentsX; x++)
			{
				for (var z = startSegmentIndexZ; z < startSegmentIndexZ + segmentsZ; z++)
				{
					if (!Check.IsInBounds(Tiles, x, z))
						continue;

					var regionIndices = Tiles[x, z].ReferenceTracker;

					for (var i = 0; i < regionIndices.RegionIndices.Length; i++)
						if (regionIndices.RegionIndices[i] > 0)
							regions.Add(i);
				}
			}

			return regions.ToList();
		}

		public bool IsRegionInSegment(string regionId, int segmentIndexX, int segmentIndexZ)
		{
			// An unknown id maps to -1, which IsTracked reports as absent.
			return IsRegionInSegment(GetRegionKeyForId(regionId), segmentIndexX, segmentIndexZ);
		}

		public bool IsRegionInSegment(int regionKey, int segmentIndexX, int segmentIndexZ)
		{
			if (!Check.IsInBounds(Tiles, segmentIndexX, segmentIndexZ))
				return false;

			return Tiles[segmentIndexX, segmentIndexZ].ReferenceTracker.IsTracked(regionKey);
		}

		public bool IsRegionInSegmentBlock(string regionId, int startSegmentIndexX, int startSegmentIndexZ, int segmentsX, int segmentsZ)
		{
			return IsRegionInSegmentBlock(GetRegionKeyForId(regionId), startSegmentIndexX, startSegmentIndexZ, segmentsX, segmentsZ);
		}

		public bool IsRegionInSegmentBlock(int regionKey, int startSegmentIndexX, int startSegmentIndexZ, int segmentsX, int segmentsZ)
		{
			// Returns on the first segment whose tracker counts the key.
			for (var x = startSegmentIndexX; x < startSegmentIndexX + segmentsX; x++)
			{
				for (var z = startSegmentIndexZ; z < startSegmentIndexZ + segmentsZ; z++)
				{
					if (!Check.IsInBounds(Tiles, x, z))
						continue;

					if (Tiles[x, z].ReferenceTracker.IsTracked(regionKey))
						return true;
				}
			}

			return false;
		}

		public TerrainSplatMap BuildTerrainSplatMap(int segmentIndexX, int segmentIndexZ)
		{
			var map = new TerrainSplatMap(TileDimensions);
			var regionMap = Tiles[segmentIndexX, segmentIndexZ];

			// Holds 0 for a region not yet given a channel and 1 to 4 for assigned ones, so the
			// zeroed new array marks every region as unassigned.
			var regionIndexToLocalIndexMap = new int[RegionDescriptors.Count];
			var numLocalRegions = 0;

			// Assign local region indices from 1 to 4
			for (var z = 0; z < TileDimensions; z++)
			{
				for (var x = 0; x < TileDimensions; x++)
				{
					var regionIndex = regionMap.GetRegionIndexAt(x, z);

					var localIndex = regionIndexToLocalIndexMap[regionIndex];

					// Regions get channels in the order they are first met, scanning rows of z
					// then x. If the first pixel is region 7, it becomes local 1, channel 0 (R). A
					// fifth distinct region logs a warning for each of its pixels and keeps local
					// index 0, so SetPixel receives -1 for it.
					if (localIndex == 0)
					{
						if (numLocalRegions == 4)
						{
							Logger.Warning("Terrain has more than 4 active regions during splat map creation.");
						}
						else
						{
							numLocalRegions++;
							regionIndexToLocalIndexMap[regionIndex] = numLocalRegions;
							localIndex = numLocalRegions;

							map.SetRegionDescriptor(localIndex - 1, RegionDescriptors[regionIndex]);
						}							
					}

					map.SetPixel(x, z, localIndex - 1); // 0 = R, 1 = G, 2 = B, 3 = A channels
				}
			}

			return map;
		}

		public TerrainSplatMapRFloat BuildTerrainSplatMapRFloat(int segmentIndexX, int segmentIndexZ)
		{
			// Each pixel stores the base, low and high texture indices of its region's descriptor,
			// with no channel assignment step, unlike BuildTerrainSplatMap.
			var map = new TerrainSplatMapRFloat(TileDimensions, Parent.Scene.Systems.Layers.TerrainTextures);
			var regionMap = Tiles[segmentIndexX, segmentIndexZ];

			for (var z = 0; z < TileDimensions; z++)
			{
				for (var x = 0; x < TileDimensions; x++)
				{
					var regionIndex = regionMap.GetRegionIndexAt(x, z);
					var region = RegionDescriptors[regionIndex];
					map.SetPixel(x, z, region.BaseLayerTextureIndex, region.LowLayerTextureIndex, region.HighLayerTextureIndex);
				}
			}

			return map;
		}

		public List<TerrainLayerMap> BuildTerrainLayerMaps(int terrainIndexX, int terrainIndexZ, TerrainLayerManager layers)
		{
			using (new TimedSection())
			{
				var regionMap = Tiles[terrainIndexX, terrainIndexZ];

				var maps = new List<TerrainLayerMap>();

				// The list is indexed by region key: regions with no points in this tile get a
				// null entry, the others a layer map built from the region's base layer.
				for (var i = 0; i < regionMap.ReferenceTracker.RegionIndices.Length; i++)
				{
					if (regionMap.ReferenceTracker.GetNumReferences(i) <= 0)
					{
						maps.Add(null);
						continue;
					}

					var region = RegionDescriptors[i];

					var tm = new TerrainLayerMap(layers.LayerDictionary.GetDescriptor(region.BaseLayerId), TileDimensions, terrainIndexX, terrainIndexZ, region.Id);
					maps.Add(tm);
				}

				for (var z = 0; z < TileDimensions; z++)
				{
					for (var x = 0; x < TileDimensions; x++)
					{
						var regionIndex = regionMap.GetRegionIndexAt(x, z);
						// The null-conditional skips keys whose entry is null.
						maps[regionIndex]?.SetPositionInLayer(x, z);
					}
				}

				return maps;
			}
		}

		/// <summary>
		/// Only a world generation save writes anything; the section's tile array is reused when it
		/// already exists.
		/// </summary>
		public void OnSave(RegionMapSection saveSection, int slot, string sceneId, SaveAction saveAction)
		{
			if (saveAction != SaveAction.WorldGeneration)
				return;

			using (new TimedSection("RegionMap.OnSave"))
			{
				// The id list records which id each saved key meant, so OnLoad can map keys back
				// even if the region order differs.
				saveSection.RegionIdMap = new List<string>(RegionIds);

				saveSection.Tiles = saveSection.Tiles ?? new RegionMapTileSection[Tiles.GetLength(0), Tiles.GetLength(1)];

				for (var x = 0; x < Tiles.GetLength(0); x++)
				{
					for (var z = 0; z < Tiles.GetLength(1); z++)
					{
						saveSection.Tiles[x, z] = SaveUtils.InstantiateSection(saveSection.Tiles[x, z]);
						// Each tile writes into its own section at the same [x, z] position.
						Tiles[x, z].OnSave(saveSection.Tiles[x, z], slot, sceneId, saveAction);
					}
				}
			}
		}

		public void OnLoad(RegionMapSection saveSection, int slot, string sceneId)
		{
			// Builds a lookup from current id to key; this dictionary compares case-sensitively,
			// unlike GetRegionKeyForId.
			var getIndexById = new Dictionary<string, int>(RegionIds.Count);
			var remappedRegionIndices = new Dictionary<int, int>(saveSection.RegionIdMap.Count);

			for (var i = 0; i < RegionIds.Count; i++)
				getIndexById[RegionIds[i]] = i;

			// Maps each saved key to the current key of the same id. Saved ids [a, b] against
			// current ids [b, a, c] give 0 → 1 and 1 → 0; a saved id no longer present maps to 0.
			for (var i = 0; i < saveSection.RegionIdMap.Count; i++)
			{
				if (getIndexById.ContainsKey(saveSection.RegionIdMap[i]))
					remappedRegionIndices[i] = getIndexById[saveSection.RegionIdMap[i]];
				else
				{
					Logger.Warning($"Saved region map references region '{saveSection.RegionIdMap[i]}' that is not present. Defaulting to 0.");
					remappedRegionIndices[i] = 0;
				}
			}

			// Loops over the current tile grid, so the saved grid must be at least as large on
			// both axes.
			for (var x = 0; x < Tiles.GetLength(0); x++)
			{
				for (var z = 0; z < Tiles.GetLength(1); z++)
				{
					Tiles[x, z].OnLoad(saveSection.Tiles[x, z], slot, sceneId, remappedRegionIndices);
				}
			}
		}

		/// <summary>
		/// One rectangle of a multithreaded area write. Rectangles from different jobs do not
		/// overlap, and the lock in SetRegionIndexAt covers jobs that share a tile.
		/// </summary>
		private sealed class SetRegionAreaJob : JobBase
		{
			public RegionMap Map;
			public int RegionKey, StartX, StartZ, EndX, EndZ;

			public override void Execute(System.Threading.CancellationToken cancellationToken)
			{
				for (var z = StartZ; z < EndZ; z++)
				{
					for (var x = StartX; x < EndX; x++)
					{
						Map.SetRegion(x, z, RegionKey);
					}
				}
			}
		}

		private sealed class RegionTerrainReference
		{
			public int[] RegionIndices;

			public RegionTerrainReference(int numRegionIndices)
			{
				RegionIndices = new int[numRegionIndices];
			}

			public int GetNumReferences(int regionIndex)
			{
				return RegionIndices[regionIndex];
			}

			public void IncrementReference(int regionIndex)
			{
				RegionIndices[regionIndex]++;
			}

			public void DecrementReference(int regionIndex)
			{
				RegionIndices[regionIndex] = Mathf.Max(0, RegionIndices[regionIndex] - 1);
			}
		}

		public void SetRegionAreaMultithreaded(int regionKey, int xOffset, int zOffset, int width, int height, int subdivisions)
		{
			if (!IsValidRegionKey(regionKey))
				return;

			var startX = Clamp(xOffset);
			var startZ = Clamp(zOffset);
			var endX = Clamp(xOffset + width);
			var endZ = Clamp(zOffset + height);

			// The +1 widens the area by one past the clamped end. The integer division by the
			// subdivision count leaves a remainder to the last job of each row and column. For
			// example a width of 101 split 4 ways gives jobs 25 wide, and the last 26 wide.
			var fullWidth = (endX - startX) + 1;
			var fullHeight = (endZ - startZ) + 1;

			// Integer division: if the full width is 3 and subdivisions is 4, jobWidth is 0, every
			// job but the last is empty, and the last covers all 3 columns.
			var jobWidth = fullWidth / subdivisions;
			var jobHeight = fullHeight / subdivisions;

			Logger.Info($"Setting region '{RegionIds[regionKey]}' from ({startX}, {startZ}) to ({endX}, {endZ}) ...");

			for (var z = 0; z < subdivisions; z++)
			{
				for (var x = 0; x < subdivisions; x++)
				{
					var jobStartX = x * jobWidth + startX;
					var jobStartZ = z * jobHeight + startZ;

					var job = new SetRegionAreaJob()
					{
						Map = this,
						RegionKey = regionKey,
						StartX = jobStartX,
						StartZ = jobStartZ,
						EndX = x == subdivisions - 1 ? startX + fullWidth : jobStartX + jobWidth,
						EndZ = z == subdivisions - 1 ? startZ + fullHeight : jobStartZ + jobHeight,
					};

					GameManager.Instance.Threads.EnqueueJob(job);
				}
			}

			GameManager.Instance.Threads.Sync();
		}
	}

	/// <summary>
	/// One terrain segment's square of region keys, plus the tracker holding how many points use
	/// each key.
	/// </summary>
	public sealed class RegionMapTile : ISaveable<RegionMapTileSection>
	{
		public RegionMap Parent { get; }
		public int IndexX { get; private set; }
		public int IndexZ { get; private set; }
		public int Dimensions { get; private set; }

		/// <summary>
		/// Index is a row-major 2-dimensions key representing which local region the tile point references.
		/// </summary>
		private int[,] RegionIndexMap { get; set; }

		public RegionReferenceTracker ReferenceTracker { get; }

		private int DefaultRegionIndex { get; }

		public RegionMapTile(RegionMap parent, int x, int z, int dimensions, int numRegions, int defaultRegionIndex)
		{
			Parent = parent;
			IndexX = x;
			IndexZ = z;
			Dimensions = dimensions;
			ReferenceTracker = new RegionReferenceTracker(numRegions);
			DefaultRegionIndex = defaultRegionIndex;
		}

		public int GetRegionIndexAt(int localX, int localZ)
		{
			// A null map (never written) or a point past the edge reads as the default region.
			if (!Check.IsInBounds(RegionIndexMap, localX, localZ))
				return DefaultRegionIndex;

			return RegionIndexMap[localX, localZ];
		}

		public void SetRegionIndexAt(int regionIndex, int localX, int localZ)
		{
			// Locking the tracker makes the lazy allocation and the count update atomic for jobs
			// writing the same tile.
			lock (ReferenceTracker)
			{
				if (RegionIndexMap == null)
				{
					var indexMap = new int[Dimensions, Dimensions];
					CollectionUtils.Fill(ref indexMap, DefaultRegionIndex);
					RegionIndexMap = indexMap;
					// The fresh map is all default, so the default's count starts at Dimensions
					// squared, 65536 for a 256-wide tile, and every other count at zero.
					ReferenceTracker.Reset(DefaultRegionIndex, Dimensions * Dimensions);
				}

				var prevRegionIndex = RegionIndexMap[localX, localZ];

				// Decrementing then incrementing keeps the counts summing to the tile's point
				// count; writing the same key again nets no change.
				ReferenceTracker.DecrementReference(prevRegionIndex);
				ReferenceTracker.IncrementReference(regionIndex);

				RegionIndexMap[localX, localZ] = regionIndex;
			}
		}

		public void OnSave(RegionMapTileSection saveSection, int slot, string sceneId, SaveAction saveAction)
		{
			saveSection.Dimensions = Dimensions;
			saveSection.IndexX = IndexX;
			saveSection.IndexZ = IndexZ;

			// The name includes the tile indices, so each tile's array is stored separately.
			saveSection.RegionIndexMap = new SaveableIntArray(RegionIndexMap, slot, sceneId, $"RegionTile_{IndexX}_{IndexZ}_IndexMap");
			saveSection.RegionIndexMap.OnSave();			
		}

		public void OnLoad(RegionMapTileSection saveSection, int slot, string sceneId)
		{
		}

		public void OnLoad(RegionMapTileSection saveSection, int slot, string sceneId, Dictionary<int, int> regionIdRemapped)
		{
			// Header fields come from the save, replacing those set at construction.
			Dimensions = saveSection.Dimensions;
			IndexX = saveSection.IndexX;
			IndexZ = saveSection.IndexZ;

			if (saveSection.RegionIndexMap.Exists())
			{
				saveSection.RegionIndexMap.OnLoad();

				for (int z = 0; z < saveSection.RegionIndexMap.Data.GetLength(1); z++)
				{
					for (int x = 0; x < saveSection.RegionIndexMap.Data.GetLength(0); x++)
					{
						var prevIndex = saveSection.RegionIndexMap.Data[x, z];
						// A stored key with no entry in the remap table makes the dictionary
						// indexer throw KeyNotFoundException.
						var remappedIndex = regionIdRemapped[prevIndex];

						// Going through SetRegionIndexAt rebuilds the reference counts as the
						// points are restored.
						SetRegionIndexAt(remappedIndex, x, z);
					}
				}
			}
		}
	}

	/// <summary>
	/// Per-region point counts for one tile, indexed by region key.
	/// </summary>
	public sealed class RegionReferenceTracker
	{
		public int[] RegionIndices;

		public RegionReferenceTracker(int numRegionIndices)
		{
			RegionIndices = new int[numRegionIndices];
		}

		public void Reset(int defaultRegionIndex, int regionCount)
		{
			// Sets every count to zero except the default's, which takes regionCount, the number
			// of points in the tile.
			for (var i = 0; i < RegionIndices.Length; i++)
			{
				if (i == defaultRegionIndex)
					RegionIndices[i] = regionCount;
				else
					RegionIndices[i] = 0;

			}				
		}

		public int GetNumReferences(int regionIndex)
		{
			return RegionIndices[regionIndex];
		}

		public void IncrementReference(int regionIndex)
		{
			RegionIndices[regionIndex]++;
		}

		public void DecrementReference(int regionIndex)
		{
			// Floors at zero, so an extra decrement cannot make a count negative.
			RegionIndices[regionIndex] = Mathf.Max(0, RegionIndices[regionIndex] - 1);
		}

		public bool IsTracked(int regionIndex)
		{
			// Out-of-range keys, including -1 from an unknown id, report as not tracked instead of
			// throwing.
			if (regionIndex < 0 || regionIndex >= RegionIndices.Length)
				return false;

			return RegionIndices[regionIndex] > 0;
		}
	}
}
