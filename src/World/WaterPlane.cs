/*
 * Answers whether world points are submerged in a flat water body whose surface is the object's y,
 * refined by a sampled wave height near the surface. A y-band check runs first. Next comes an XZ
 * check against the mesh bounds, which passes everywhere for infinite planes. Only points inside
 * the band sample the wave height. FixedUpdate places an infinite plane once at the world's center
 * at FixedY after the scene is ready.
 */
using UnityEngine;

namespace IXNOREN.World
{
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class WaterPlane : WaterBody
    {
        public bool IsInfinite;
        public float FixedY;

        /// <summary>
        /// Set once the infinite plane is placed, so FixedUpdate moves it at most once.
        /// </summary>
        private bool Positioned;

        private void FixedUpdate()
        {
            if (IsInfinite && !Positioned && SceneReady())
            {
                transform.position = new Vector3(Scene.World.WorldDimensions / 2, FixedY, Scene.World.WorldDimensions / 2);
                Positioned = true;
            }
        }

        private void PositionInfinitePlane()
        {
            if (!IsInfinite)
            {
                return;
            }

            var position = transform.position;
            var moved = false;

            var playerGo = Systems?.PlayerData?.PlayerGo;
            if (playerGo != null)
            {
                position = playerGo.transform.position;
            }

            // Coordinates are truncated toward zero. An axis follows the player only when its
            // integer lands on a multiple of 4, so 12.3 moves x to 12 while 9.7 leaves x
            // unchanged.
            int x = (int)position.x;
            int z = (int)position.z;

            if (x % 4 == 0)
            {
                position.x = x;
                moved = true;
            }

            if (z % 4 == 0)
            {
                position.z = z;
                moved = true;
            }

            if (moved)
            {
                position.y = FixedY;
                transform.position = position;
            }
        }

        public override bool IsPositionInWater(Vector3 position, out float depth, out float waveHeightWS)
        {
            return IsPositionInWaterInternal(position, out depth, out waveHeightWS, false);
        }

        public override bool IsPositionInWaterFast(Vector3 position, out float depth, out float waveHeightWS)
        {
            return IsPositionInWaterInternal(position, out depth, out waveHeightWS, true);
        }

        public override float GetDistanceToWaterbody(Vector3 positionWS)
        {
            // Returns the height above the plane's y, or 0 at or below it; wave height is ignored.
            return Mathf.Max(0, positionWS.y - transform.position.y);
        }

        private bool IsPositionInWaterInternal(Vector3 position, out float depth, out float waveHeightWS, bool useApproximateHeight)
        {
            // Defaults to the plane's y, so callers get a value even on the early return paths.
            waveHeightWS = transform.position.y;
            var status = GetYPositionStatus(position.y, out depth);
            if (status == WaterPositionStatus.AboveWaterSurface)
            {
                return false;
            }

            if (IsXZPositionInWater(position.x, position.z))
            {
                if (status == WaterPositionStatus.BelowWaterSurface)
                {
                    return true;
                }

                // Otherwise, if the position is neither above nor below the water surface in the y axis,
                // sample the height at the given xz idx and check whether the position would be submerged.
                waveHeightWS = useApproximateHeight ? GetApproximateWaveHeightWS(position.x, position.z) : GetWaveHeightWS(position.x, position.z);
                if (position.y < waveHeightWS)
                {
                    // Depth here is negative when submerged, matching the below-band case.
                    depth = position.y - waveHeightWS;
                    return true;
                }
            }

            return false;
        }

        private WaterPositionStatus GetYPositionStatus(float y, out float roughDepth)
        {
            // The band is at least 0.1 on each side. WaveHeight 0.2 gives 0.3, so with the surface
            // at y 5 a point at 4.6 is below with rough depth -0.1, and a point at 5.4 is above
            // with 0.1.
            var offset = Mathf.Max(WaveHeight * 1.5f, 0.1f);
            var surfaceBelow = transform.position.y - offset;
            var surfaceAbove = transform.position.y + offset;

            // Quick check below water surface
            if (y < surfaceBelow)
            {
                roughDepth = y - surfaceBelow;
                return WaterPositionStatus.BelowWaterSurface;
            }

            // Quick check above water surface
            if (y > surfaceAbove)
            {
                roughDepth = y - surfaceAbove;
                return WaterPositionStatus.AboveWaterSurface;
            }

            roughDepth = 0;
            return WaterPositionStatus.InsideWaterSurface;
        }

        private bool IsXZPositionInWater(float x, float z)
        {
            if (IsInfinite)
            {
                return true;
            }

            var bounds = MeshRenderer.bounds;

            // Edges are inclusive on both axes.
            if (x < bounds.min.x || x > bounds.max.x)
            {
                return false;
            }

            if (z < bounds.min.z || z > bounds.max.z)
            {
                return false;
            }

            return true;
        }
    }
}
