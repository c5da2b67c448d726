/*
 * Connects the shared water sampling to a character controller. The first water sample decides
 * whether the character state counts as submerged, and while in water it sets the controller's
 * lowest allowed height from the wave surface. Without a PlayerController, the object is instead
 * moved straight onto the wave height.
 */
using UnityEngine;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;

using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors.Buoyancy
{
    public sealed class PlayerControllerBuoyancy : VoxelBuoyancy
    {
        public Vector3 SampleOffset;
        private PlayerController Controller;
        private CharacterStateContext Context;

        private void Start()
        {
            Controller = GetComponent<PlayerController>();
            Context = gameObject.GetComponent<CharacterStateContext>();

        }

        /// <summary>
        /// Nothing needs preparing, so sampling begins on the first physics step.
        /// </summary>
        protected override bool IsReady()
        {
            return true;
        }

        protected override void ProcessBuoyancy(List<BuoyancyWaterData> waterDataSamples)
        {
            if (waterDataSamples.IsNullOrEmpty())
            {
                // No sample point found a water body, which clears the flag.
                Context.IsSubmerged = false;
                return;
            }

            // Only the first kept sample is read, so any further sample points only matter for
            // whether the list is empty.
            BuoyancyWaterData sample = waterDataSamples[0];

            // Handle logic for when testing with a bouyancy.
            if (Controller == null)
            {
                HandleBuoyancyTesting(sample);
                return;
            }

            // Handle logic for actual controller/i.e. player/player clone.
            HandlePlayerController(sample);
        }

        private void HandlePlayerController(BuoyancyWaterData waterData)
        {
            Context.IsSubmerged = waterData.IsInWater;
            if (Context.IsSubmerged)
            {
                Context.LastSubmergedTime = Time.time;
            }

            if (waterData.IsInWater)
            {
                // Wave height minus the sample's local Y: a wave at 3 with the sample point 0.5
                // above the pivot gives 2.5, the pivot height that puts that point on the surface.
                float waterHeightRelative = waterData.WaveHeight - waterData.SamplePositionLS.y;
                Controller.SetMinY(waterHeightRelative);
            }
        }

        private void HandleBuoyancyTesting(BuoyancyWaterData waterData)
        {
            // Only Y changes, which puts the pivot itself on the wave surface.
            transform.position = new Vector3(transform.position.x, waterData.WaveHeight, transform.position.z);
        }
    }
}
