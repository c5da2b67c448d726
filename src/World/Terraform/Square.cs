/*
 * Describes a square block of terrain cells around a center. The half-width is scaled by the step
 * size. ForEach clamps the block into the bounds and visits every cell row by row. GetCenterHeight
 * samples the center alone or takes a weighted 3x3 average.
 */
using UnityEngine;
using System;
using IXNOREN.Utils;

namespace IXNOREN.World.Terraform
{
    public sealed class Square : ShapeBase
    {
        public int CenterX {get;}
        public int CenterZ {get;}
        public int Radius {get;}
        public int StepSize { get; }

        public Square(Bounds bounds, int centerX, int centerZ, int radius, int stepSize) : base(bounds)
        {
            // The center is stored unclamped; ForEach does the clamping instead.
            this.CenterX = centerX;
            this.CenterZ = centerZ;
            this.Radius = radius * stepSize;
            this.StepSize = stepSize;
        }

        public override float GetCenterHeight(Arda world, bool averageHeight, float averageSampleOffset = 3f)
        {
            if (!averageHeight)
            {
                return world.Terrain.GetHeight01(CenterX, CenterZ);
            }

            float tl = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), (int)(CenterZ + averageSampleOffset));
            float t = world.Terrain.GetHeight01(CenterX, (int)(CenterZ + averageSampleOffset));
            float tr = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), (int)(CenterZ + averageSampleOffset));
            float l = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), CenterZ);
            float c = world.Terrain.GetHeight01(CenterX, CenterZ);
            float r = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), CenterZ);
            float bl = world.Terrain.GetHeight01((int)(CenterX - averageSampleOffset), (int)(CenterZ - averageSampleOffset));
            float b = world.Terrain.GetHeight01(CenterX, (int)(CenterZ - averageSampleOffset));
            float br = world.Terrain.GetHeight01((int)(CenterX + averageSampleOffset), (int)(CenterZ - averageSampleOffset));

            // The weights are 4 for the center, 2 for the edges and 1 for the corners, adding to
            // 16, so the result stays within the range of the samples.
            c *= 4f;
            t *= 2f;
            l *= 2f;
            r *= 2f;
            b *= 2f;

            return (tl + t + tr + l + c + r + bl + b + br) / 16f;
        }

        public override void ForEach(Action<int, int> action)
        {
            //start at the center position, subtract radius, clamp within bounds (reduce as needed)
            //shape is 'radius' from the center so subtract width/height from start and clamp.
            int startX = BoundsExtensions.ClampX(Bounds, CenterX - Radius);
            int startZ = BoundsExtensions.ClampZ(Bounds, CenterZ - Radius);

            //add two radius sizing (in both dims) to end pos, clamped within bounds, so we have a square
            int endX = BoundsExtensions.ClampX(Bounds, startX + Radius * 2 + 1);
            // The end is measured from the clamped start and is exclusive: Center 10 with Radius 2
            // gives start 8 and end 13, covering 5 cells. If ClampX raised the start, the block
            // moves inward rather than shrinking, as far as the end clamp allows.
            int endZ = BoundsExtensions.ClampZ(Bounds, startZ + Radius * 2 + 1);

            // Rows run along z in the outer loop and x in the inner loop, so the callback sees
            // cells in z-major order.
            for (int z = startZ; z < endZ; z++)
            {
                for (int x = startX; x < endX; x++)
                {
                    action.Invoke(x, z);
                }
            }
        }
    }
}
