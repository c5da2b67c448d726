/*
 * Holds one zone's height data and placement during world generation. Initialize must run with the
 * context before the other members, since it sizes the height map, texture and blend helper and
 * derives segment offsets from the context's resolution and segment size. HeightMap is then read
 * by the height and normal helpers and pushed to the terrain by SyncTerrainData, with helpers
 * converting positions between world and zone space.
 */
using System.Diagnostics;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class WorldZoneGenerator : IXNORENBehaviour
	{
		public string Id;
		public int OriginOffsetX;
		public int OriginOffsetZ;
		public int ZoneDimensions = 2048;
		public float[,] HeightMap;
		public Texture2D HeightMapTexture;
		
		public float MinimumTerrainHeight = -10f;
		public float MaximumTerrainHeight = 200f;
		public ScaleAndBlendHeights ScaleAndBlend;
		
		private WorldGenerationContext Context;
		public RiverNetwork RiverNetwork;
		public Vector3 Origin => new Vector3(OriginOffsetX, 0, OriginOffsetZ);
		public int OriginSegmentOffsetX { get; private set; }
		public int OriginSegmentOffsetZ { get; private set; }
		public int ZoneSegmentDimensions { get; private set; }
		public int CurrentModuleIndex { get; set; }
		public int HeightMapDimensions { get; private set; }
		
		public void Initialize(WorldGenerationContext context)
		{
			this.Context = context;
			// Integer division: e.g. ZoneDimensions 2048 and TerrainResolution 4 give a 512×512
			// map; with 256-unit segments, an OriginOffsetX of 4096 gives segment offset 16 and a
			// zone 8 segments wide.
			this.HeightMapDimensions = this.ZoneDimensions / this.Context.TerrainResolution;
			this.HeightMap = new float[this.HeightMapDimensions, this.HeightMapDimensions];
			this.HeightMapTexture = new Texture2D(this.HeightMapDimensions, this.HeightMapDimensions, TextureFormat.RFloat, false);
			this.ScaleAndBlend = new ScaleAndBlendHeights(this.HeightMapDimensions, this.Context.ScaleAndBlendMaterial);
			this.OriginSegmentOffsetX = this.OriginOffsetX / this.Context.SegmentDimensions;
			this.OriginSegmentOffsetZ = this.OriginOffsetZ / this.Context.SegmentDimensions;
			this.ZoneSegmentDimensions = this.ZoneDimensions / this.Context.SegmentDimensions;
		}

		public void SyncTerrainData(bool updateHeights, bool updateMeshes)
		{
			float[,] heightMap = this.HeightMap;

			// The resampled array is held only in the local variable; the HeightMap field is not
			// reassigned, and the target size is WorldDimensions square.
			if (this.Context.TerrainResolution != 1)
			{
				// resize according to zone settings
				Logger.Info($"Resizing terrain height map {this.Context.TerrainResolution}x ...");

				var sw = Stopwatch.StartNew();
				heightMap = TextureUtils.TextureToFloatArray(
					TextureUtils.CopyAndResize(
						TextureUtils.FloatArrayToTexture(heightMap, TextureFormat.RFloat, false),
						this.Context.WorldDimensions, this.Context.WorldDimensions, false));
				sw.Stop();

				Logger.Info($"... Done resizing in {sw.ElapsedMilliseconds} ms.");
			}

			if (updateHeights)
			{
				Logger.Info($"Updating terrain height data for zone ...");
				Systems.World.Terrain.UpdateHeightData(
					heightMap,
					this.OriginOffsetX,
					this.OriginOffsetZ,
					this.MinimumTerrainHeight,
					this.MaximumTerrainHeight);
			}

			if (updateMeshes)
			{
				Logger.Info($"Syncing terrain height data for zone ...");
				// This call takes no zone arguments and acts on the terrain system as a whole.
				Systems.World.Terrain.SyncTerrainData();
			}
		}
		
		public float GetZoneHeight(int localZoneX, int localZoneZ)
		{
			// Indices are clamped to the range [0, HeightMapDimensions - 1] before the height map is
			// read.
			localZoneX = localZoneX < 0 ? 0 : localZoneX >= this.HeightMapDimensions ? this.HeightMapDimensions - 1 : localZoneX;
			localZoneZ = localZoneZ < 0 ? 0 : localZoneZ >= this.HeightMapDimensions ? this.HeightMapDimensions - 1 : localZoneZ;

			// Example with the default heights: a stored sample of 0.25 returns -10 + 200 × 0.25 =
			// 40.
			return this.MinimumTerrainHeight + (this.MaximumTerrainHeight * this.HeightMap[localZoneX, localZoneZ]);
		}

		public Vector3 CalculateSurfaceNormal(int x, int z)
		{
			float heightL = GetZoneHeight(x - 1, z);
			float heightR = GetZoneHeight(x + 1, z);
			float heightD = GetZoneHeight(x, z - 1);
			float heightU = GetZoneHeight(x, z + 1);
			
			// Central differences over the neighbouring samples, with clamped lookups repeating
			// the edge height at borders; e.g. left 10, right 12 and equal up/down give (-2, 2,
			// 0), about (-0.71, 0.71, 0).
			return new Vector3(heightL - heightR, 2.0f, heightD - heightU).normalized;
		}

		public Vector3 WorldToZoneSpace(Vector3 worldPosition, bool clamp = true)
		{
			Vector3 localPosition = new Vector3(
				worldPosition.x - this.OriginOffsetX,
				worldPosition.y,
				worldPosition.z - this.OriginOffsetZ);

			if (clamp)
			{
				localPosition.x = Mathf.Clamp(localPosition.x, 0, this.ZoneDimensions - 1f);
				// Clamping keeps x and z in [0, ZoneDimensions − 1] while y passes through; e.g.
				// origin x 4096 and world x 4000 give −96, which clamps to 0.
				localPosition.z = Mathf.Clamp(localPosition.z, 0, this.ZoneDimensions - 1f);
			}

			return localPosition;
		}

		public Vector3 ZoneToWorldSpace(Vector3 zonePosition)
		{
			// Adds the origin back without clamping, so it undoes WorldToZoneSpace only for
			// positions that were not clamped.
			return new Vector3(
				zonePosition.x + this.OriginOffsetX,
				zonePosition.y,
				zonePosition.z + this.OriginOffsetZ);
		}
	}
}
