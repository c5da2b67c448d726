/*
 * Keeps the scene's water bodies in one list and answers queries by scanning it in registration
 * order. Bodies add and remove themselves, and one may also be marked as the primary infinite
 * plane, exposed as Ocean. A static dev override, when set, replaces the result of the static
 * closest-body lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Game;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WaterManager : IXNORENSceneBehaviour
    {
        /// <summary>
        /// Static, so it applies to every manager until it is reassigned.
        /// </summary>
        public static WaterBody GlobalDevOverrideBody;
        /// <summary>
        /// Holds each body once; null and repeat registrations are ignored.
        /// </summary>
        private List<WaterBody> AllWaterBodies = new List<WaterBody>();
        public WaterPlane PrimaryInfinitePlane { get; private set; }
        public WaterPlane Ocean => PrimaryInfinitePlane;

        /// <summary>
        /// The plane joins the shared list like any other body, so every query includes it.
        /// </summary>
        public void RegisterPrimaryInfiniteBody(WaterPlane oceanPlane)
        {
            RegisterWaterBody(oceanPlane);
            PrimaryInfinitePlane = oceanPlane;
        }

        public void RegisterWaterBody(WaterBody body)
        {
            if (body == null)
            {
                return;
            }

            if (AllWaterBodies.Contains(body))
            {
                return;
            }

            AllWaterBodies.Add(body);
        }

        /// <summary>
        /// Also clears PrimaryInfinitePlane when the removed body is that plane.
        /// </summary>
        public void UnregisterWaterBody(WaterBody body)
        {
            if (AllWaterBodies.Contains(body))
            {
                AllWaterBodies.Remove(body);
            }

            if (PrimaryInfinitePlane != null && PrimaryInfinitePlane == body)
            {
                PrimaryInfinitePlane = null;
            }
        }

        /// <summary>
        /// The earlier-registered body wins on equal distances. Returns null when the list is empty
        /// or no body reports less than float.MaxValue.
        /// </summary>
        public WaterBody GetClosestWaterBody(Vector3 positionWS)
        {
            WaterBody closestBody = null;
            float closestDistance = float.MaxValue;
            foreach (WaterBody body in AllWaterBodies)
            {
                float bodyDistance = body.GetDistanceToWaterbody(positionWS);
                if (bodyDistance < closestDistance)
                {
                    closestDistance = bodyDistance;
                    closestBody = body;

                    // Break early if within range
                    if (MathUtils.IsZero(bodyDistance, 0.0001f))
                    {
                        break;
                    }
                }
            }

            return closestBody;
        }

        /// <summary>
        /// Returns the wave height at this position from the water body containing it
        /// Returns 0 if the position is not in any water body
        /// </summary>
        public float GetWaterLevel(float x, float z)
        {
            IsPositionInWater(new Vector3(x, 0, z), out _, out float waveHeightWs, out _);
            return waveHeightWs;
        }

        /// <summary>
        /// Checks if a world position is underwater and calculates water depth
        /// + If not underwater returns false, else outputs depth metrics and the containing water body
        /// </summary>
        public bool IsPositionInWater(Vector3 worldPosition, out float depth, out float waveHeightWS, out WaterBody waterBody)
        {
            return IsPositionInWaterInternal(worldPosition, out depth, out waveHeightWS, out waterBody);
        }

        /// <summary>
        /// Checks if a world position is underwater (IsPositionInWater) using the faster check of each water body
        /// </summary>
        public bool IsPositionInWaterFast(Vector3 worldPosition, out float depth, out float waveHeightWS, out WaterBody waterBody)
        {
            return IsPositionInWaterInternal(worldPosition, out depth, out waveHeightWS, out waterBody, useFastCheck: true);
        }

        /// <summary>
        /// Bodies after the first one that answers true are never asked. On a miss, depth and wave
        /// height are 0 and waterBody is null.
        /// </summary>
        private bool IsPositionInWaterInternal(Vector3 worldPosition, out float depth, out float waveHeightWS, out WaterBody waterBody, bool useFastCheck = false)
        {
            waterBody = null;
            foreach (WaterBody body in AllWaterBodies)
            {
                // && binds tighter than ||, so each body gets exactly one check, chosen by
                // useFastCheck.
                if (useFastCheck && body.IsPositionInWaterFast(worldPosition, out depth, out waveHeightWS) ||
                   !useFastCheck && body.IsPositionInWater(worldPosition, out depth, out waveHeightWS))
                {
                    waterBody = body;
                    return true;
                }
            }

            depth = 0;
            waveHeightWS = 0;
            return false;
        }

        /// <summary>
        /// Returns null when there is no game manager, main scene or water manager.
        /// </summary>
        public static WaterBody GetClosestWaterBodySafe(Vector3 positionWS)
        {
            if (GlobalDevOverrideBody != null)
            {
                return GlobalDevOverrideBody;
            }

            return GameManager.Instance?.Scenes?.Main?.WaterManager?.GetClosestWaterBody(positionWS) ?? null;
        }
    }
}
