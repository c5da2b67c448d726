/*
 * Finds the surface just below a world position, within Range. Query builds an instance and runs
 * Execute, which casts a ray down for an entity surface and compares the terrain height under the
 * point. It keeps the nearer of the two and stores the entity or terrain layer, its surface
 * material, its distance, and whether that surface point is under water. When neither is found,
 * SurfaceFound is false and the result properties keep their defaults.
 */
using UnityEngine;
using System;
using IXNOREN.Utils;
using IXNOREN.Entities;
using System.Collections.Generic;

namespace IXNOREN.World
{
	public sealed class SurfaceInfoQuery
	{
		/// <summary>
		/// range is the largest drop below positionWS that counts; ignoredEntities are left out of
		/// the entity raycast.
		/// </summary>
		public static SurfaceInfoQuery Query (Arda world, Vector3 positionWS, float range = 0.5f, params Guid[] ignoredEntities)
		{
			var query = new SurfaceInfoQuery (world, positionWS, range, ignoredEntities);
			query.Execute ();
			return query;
		}

		public Arda World { get; private set; }
		public Vector3 PositionWS { get; private set; }
		public float Range { get; private set; }
		public Guid[] IgnoredEntities { get; private set; }

		public bool SurfaceFound { get; private set; }
		public SurfaceMaterial SurfaceType { get; private set; }
		public bool IsSurfaceUnderwater { get; private set; }
		public Entity Entity { get; private set; }
		public TerrainLayerDescriptor TerrainLayer { get; private set; }
		public float DistanceToSurface { get; private set; }

		private SurfaceInfoQuery (Arda world, Vector3 positionWS, float range = 0.5f, params Guid[] ignoredEntities)
		{ 
			World = world;
			PositionWS = positionWS;
			Range = range;
			IgnoredEntities = ignoredEntities;
		}

		private void Execute ()
		{
			float entitySurfaceDist;
			Entity entity;
			CheckForEntitySurface (out entitySurfaceDist, out entity);

			float terrainSurfaceDist;
			TerrainLayerDescriptor terrainLayer;
			CheckForTerrainSurface (out terrainSurfaceDist, out terrainLayer);

			SurfaceFound = (entity != null) || (terrainLayer != null);

			if (SurfaceFound) {
				// The entity wins when no terrain layer was found or it is strictly nearer, and
				// terrain wins ties. With no entity, its distance stays float.MaxValue, so the
				// terrain branch is taken.
				if (terrainLayer == null || entitySurfaceDist < terrainSurfaceDist) {
					SetResults (entity, entitySurfaceDist);
				} else {
					SetResults (terrainLayer, terrainSurfaceDist);
				}
			}
		}

		private void CheckForEntitySurface (out float distance, out Entity entity)
		{
			distance = float.MaxValue;
			entity = null;

			// The ray starts 0.1 above the point and reaches Range + 0.1, so it covers exactly
			// Range below the point. The 0.1 is subtracted again from the hit distance.
			Ray ray = new Ray (PositionWS.AddY (0.1f), Vector3.down);
			List<Entity> ignoredEntities = GameManager.Instance.Entities.GlobalEntityTracker.GetMany (IgnoredEntities);

			List<RaycastHit> hits = PhysicsUtils.RaycastAllExclude (
				ray, 
				Range + 0.1f,
				LayerMasks.ExceptPlayerVolumeRaycast,
				true, 
				ignoredEntities
			);

			// Stops at the first qualifying hit in the list's order.
			foreach (RaycastHit hit in hits) {
				Entity hitEntity = hit.collider.gameObject.GetComponentInParent<Entity> ();
				// Entities with the None surface are skipped so they never hide the real
				// surface below.
				if (hitEntity != null && hitEntity.SurfaceType != SurfaceMaterial.None) {
					entity = hitEntity;
					distance = hit.distance - 0.1f;
					break;
				}
			}
		}

		private void CheckForTerrainSurface (out float distance, out TerrainLayerDescriptor terrainLayer)
		{
			distance = float.MaxValue;
			terrainLayer = null;

			float heightAtPosition = World.Terrain.GetInterpolatedHeight (PositionWS.x, PositionWS.z);
			// Negative when the point is below the terrain. Any value up to Range, negative ones
			// included, counts as found.
			distance = PositionWS.y - heightAtPosition;

			if (distance > Range) {
				return;
			}

			// Steepness is read at the truncated integer cell, while height and region use the
			// exact coordinates.
			float steepness = World.Terrain.GetSteepness ((int) PositionWS.x, (int) PositionWS.z);
			// A missing region leaves terrainLayer null, which counts as no terrain surface.
			terrainLayer = World.RegionMap.GetRegionAt (PositionWS.x, PositionWS.z)?.GetLayer (steepness);
		}

		private void SetResults (Entity entity, float distance)
		{
			Entity = entity;
			SurfaceType = entity.SurfaceType;
			DistanceToSurface = distance;
			// Water is tested at the surface point itself, distance below the query position.
			IsSurfaceUnderwater = World.Scene.WaterManager.IsPositionInWater (
				PositionWS.AddY (-distance),
				out _,
				out _,
				out _
			);
		}

		private void SetResults (TerrainLayerDescriptor terrainLayer, float distance)
		{
			TerrainLayer = terrainLayer;
			SurfaceType = terrainLayer.SurfaceDescriptor.SurfaceType;
			DistanceToSurface = distance;
			IsSurfaceUnderwater = World.Scene.WaterManager.IsPositionInWater (
				PositionWS.AddY (-DistanceToSurface),
				out _,
				out _,
				out _
			);
		}
	}
}
