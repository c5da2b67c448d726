/*
 * Base for buoyancy that samples water at a list of local points. On each physics step, once the
 * subclass reports ready, every point is moved to world space, lowered by GraceOffset and tested
 * against either the override water body or the scene's water manager. The samples that found a
 * water body are then passed to the subclass, which turns them into forces or state.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.General.Behaviors.Buoyancy
{
    public abstract class VoxelBuoyancy : IXNORENBehaviour
	{
        /// <summary>
        /// Subtracted from each sample's world Y before testing, so a point counts as in water
        /// while still up to this far above the surface.
        /// </summary>
        public float GraceOffset = 0.1f;

        // Will get the latest water zone the player was in if no water body overriden is used.
        public WaterBody DebugOverrideTarget = null;
        /// <summary>
        /// Picks between the water's fast and full wave tests.
        /// </summary>
        public bool UseFastWaveCheck = true;

        public List<Vector3> SamplePoints = new List<Vector3>()
        {
            Vector3.zero,
        };

        protected abstract bool IsReady();
        protected abstract void ProcessBuoyancy(List<BuoyancyWaterData> waterDataSamples);

        private void FixedUpdate()
        {
            // With an empty list the step is skipped and the subclass is not called at all.
            if (SamplePoints?.Count == 0)
            {
                return;
            }

            if (IsReady() == false)
            {
                return;
            }

            // Samples with no water body are dropped, so the subclass may receive fewer entries
            // than there are sample points, or none.
            List<BuoyancyWaterData> waterDataSamples = new List<BuoyancyWaterData>(SamplePoints.Count);
            foreach(Vector3 samplePoint in SamplePoints)
            {
                BuoyancyWaterData waterData = GetWaterData(samplePoint);
                if (waterData.WaterBody != null)
                {
                    waterDataSamples.Add(waterData);
                }
            }

            ProcessBuoyancy(waterDataSamples);
        }

        /// <summary>
        /// With no override and no water manager the sample keeps its defaults, including a null
        /// WaterBody, and the caller drops it.
        /// </summary>
        protected BuoyancyWaterData GetWaterData(Vector3 positionLS)
        {
            BuoyancyWaterData data = new BuoyancyWaterData();
            data.SamplePositionLS = positionLS;
            data.SamplePositionWS = transform.TransformPoint(positionLS);
            data.SamplePositionWS.y -= GraceOffset;

            if (DebugOverrideTarget != null)
            {
                data.IsInWater = UseFastWaveCheck ?
                    DebugOverrideTarget.IsPositionInWaterFast(data.SamplePositionWS, out data.Depth, out data.WaveHeight) :
                    DebugOverrideTarget.IsPositionInWater(data.SamplePositionWS, out data.Depth, out data.WaveHeight);
                // The override body is set whether or not the test passed, so its samples are
                // always kept, in water or not.
                data.WaterBody = DebugOverrideTarget;
            }
            else if (Scene?.WaterManager != null)
            {
                data.IsInWater = UseFastWaveCheck ?
                    Scene.WaterManager.IsPositionInWaterFast(data.SamplePositionWS, out data.Depth, out data.WaveHeight, out data.WaterBody) :
                    Scene.WaterManager.IsPositionInWater(data.SamplePositionWS, out data.Depth, out data.WaveHeight, out data.WaterBody);
            }

            return data;
        }

        /// <summary>
        /// SamplePositionWS already includes the GraceOffset drop; SamplePositionLS does not.
        /// </summary>
        protected sealed class BuoyancyWaterData
        {
            public Vector3 SamplePositionLS;
            public Vector3 SamplePositionWS;
            public bool IsInWater;
            public WaterBody WaterBody;
            public float Depth;
            public float WaveHeight;
        }

        private void OnDrawGizmosSelected()
        {
            if (SamplePoints?.Count == 0)
            {
                return;
            }

            Gizmos.color = new Color(0f, 0.5f, 0.95f);

            foreach (Vector3 point in SamplePoints)
            {
                Gizmos.DrawSphere(transform.TransformPoint(point), 0.1f);
                Gizmos.DrawWireSphere(transform.TransformPoint(point), 0.15f);
            }
        }

        /// <summary>
        /// Replaces the sample points. With no collider the whole object is voxelized; otherwise
        /// the concave flag chooses mesh-collider voxelization, and any other case takes the convex
        /// path.
        /// </summary>
        private void GenerateSamplePoints(
            Collider collider=null, bool isConcave=false, int xSlices=2, int ySlices=2, int zSlices=2)
        {
            if (collider == null)
            {
                SamplePoints = VoxelGenerator.Voxelize(gameObject, isConcave, xSlices, ySlices, zSlices);
                return;
            }

            if (isConcave)
            {
                SamplePoints = VoxelGenerator.VoxelizeConcave(collider as MeshCollider, xSlices, ySlices, zSlices);
                return;
            }

            SamplePoints = VoxelGenerator.VoxelizeConvex(collider, xSlices, ySlices, zSlices);
        }
    }
}
