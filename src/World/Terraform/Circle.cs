/*
 * Describes a disc of terrain cells for terraform operations. The center is clamped into the given
 * bounds and the radius is scaled by the step size. ForEach hands each cell inside the disc to a
 * callback. GetCenterHeight reads the terrain at the center, either as one sample or as a weighted
 * 3x3 average.
 */
using IXNOREN.Utils;
using UnityEngine;
using System;

namespace IXNOREN.World.Terraform
{
    public sealed class Circle : ShapeBase
    {
        public int CenterX { get; }
        public int CenterZ { get; }

        public float Radius { get; }
        public int StepSize { get; }

        public Circle(Bounds bounds, int centerX, int centerZ, float radius, int stepSize) : base(bounds)
        {
            this.CenterX = BoundsExtensions.ClampX(bounds, centerX);
            this.CenterZ = BoundsExtensions.ClampZ(bounds, centerZ);
            // Radius is measured in cells times step size, so radius 2.5 with step 2 gives 5.
            this.Radius = radius * stepSize;
            this.StepSize = stepSize;
        }

        public override float GetCenterHeight(Arda world, bool averageHeight, float averageSampleOffset = 3f)
        {
            if (!averageHeight)
            {
                return world.Terrain.GetHeight01(CenterX, CenterZ);
            }

            float tl2 = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), (int)(CenterZ + averageSampleOffset));
            float t = world.Terrain.GetHeight01(CenterX, (int)(CenterZ + averageSampleOffset));
            float tr2 = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), (int)(CenterZ + averageSampleOffset));
            float l = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), CenterZ);
            float c = world.Terrain.GetHeight01(CenterX, CenterZ);
            float r = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), CenterZ);
            float bl2 = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), (int)(CenterZ - averageSampleOffset));
            float b = world.Terrain.GetHeight01(CenterX, (int)(CenterZ - averageSampleOffset));
            float br2 = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), (int)(CenterZ - averageSampleOffset));

            // Weights are 4 for the center, 2 for each edge sample and 1 for each corner, summing
            // to 16, so flat ground returns its own height; a center of 1 with all other samples
            // at 0 gives 4/16 = 0.25.
            c *= 4f;
            t *= 2f;
            l *= 2f;
            r *= 2f;
            b *= 2f;

            return (tl2 + t + tr2 + l + c + r + bl2 + b + br2) / 16f;
        }

        public override void ForEach(Action<int, int> action)
        {
            int minX = (int)BoundsExtensions.ClampX(Bounds, CenterX - Radius);
            int maxX = (int)BoundsExtensions.ClampX(Bounds, CenterX + Radius);

            int minZ = (int)BoundsExtensions.ClampZ(Bounds, CenterZ - Radius);
            int maxZ = (int)BoundsExtensions.ClampZ(Bounds, CenterZ + Radius);

            // The squared radius is truncated and the distance test is strict: Radius 2.5 gives 6,
            // so offset (2,1) with 5 is visited and offset (2,2) with 8 is not.
            int radiusSq = (int)(Radius * Radius);
            // Upper limits are exclusive, so with CenterX 10 and Radius 3 columns 7 to 12 are
            // scanned, but not 13.
            for (int y = minZ; y < maxZ; y++)
            {
                for (int x = minX; x < maxX; x++)
                {
                    if (MathUtils.DistanceSq(x, y, CenterX, CenterZ) < radiusSq)
                    {
                        action.Invoke(x, y);
                    }
                }
            }
        }
    }
}
