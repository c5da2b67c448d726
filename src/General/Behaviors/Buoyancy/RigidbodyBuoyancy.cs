/*
 * Applies buoyancy to a rigidbody by treating each sample point as an equal share of its volume.
 * Each point in water gets an upward push from water density, gravity and its share of the volume,
 * scaled by depth, plus a damping force against its velocity.
 */
using UnityEngine;
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors.Buoyancy
{
    public sealed class RigidbodyBuoyancy : VoxelBuoyancy
    {
        public float Density = 500f;
        public float BuoyantDampingForce = 1f;

        public Collider ColliderOverride;

        private Rigidbody Rigidbody;

        private float TotalVolume;
        private float VoxelVolume;

        /// <summary>
        /// Looks up the rigidbody on first use and works out the volume only then, so later changes
        /// to mass, Density or SamplePoints are not picked up.
        /// </summary>
        protected override bool IsReady()
        {
            if (Rigidbody != null)
            {
                return true;
            }

            Rigidbody = GetComponent<Rigidbody>();
            if (Rigidbody == null)
            {
                return false;
            }

            RecalculateVolume();
            return true;
        }

        private void RecalculateVolume()
        {
            // Volume is mass over density: mass 100 and Density 500 give 0.2, which is 0.05 for
            // each of four sample points. Mass is floored at 0.01.
            TotalVolume = Mathf.Max(0.01f, Rigidbody.mass) / Density;
            VoxelVolume = TotalVolume / SamplePoints.Count;
        }

        protected override void ProcessBuoyancy(List<BuoyancyWaterData> waterDataSamples)
        {
            if (waterDataSamples.IsNullOrEmpty())
            {
                return;
            }

            // Buoyant force is based off the force of gravity at this location on submerged volume.
            Vector3 buoyandForcePerMass = new Vector3(0f, waterDataSamples[0].WaterBody.WaterDensity * VoxelVolume * -Physics.gravity.y, 0f);
            foreach (BuoyancyWaterData sample in waterDataSamples)
            {
                if (sample.IsInWater == false)
                {
                    continue;
                }

                // Depth is clamped to 0..1, so a point more than one unit under the surface gives
                // the full voxel force, and half a unit gives half.
                float depth = Mathf.Clamp01(sample.WaveHeight - sample.SamplePositionWS.y);
                // Opposes the velocity at that point and grows with the body's mass.
                Vector3 velocityDamping = -Rigidbody.GetPointVelocity(sample.SamplePositionWS) * BuoyantDampingForce * Mathf.Max(0.01f, Rigidbody.mass);

                Vector3 buoyantForce = velocityDamping + (depth * buoyandForcePerMass);
                Rigidbody.AddForceAtPosition(buoyantForce, sample.SamplePositionWS);
            }
        }
    }
}
