/*
 * Base for terraform shapes: holds the clamping bounds and requires a center-height sampler and a
 * per-cell (x, z) visitor.
 */
using System;
using UnityEngine;

namespace IXNOREN.World.Terraform
{
    public abstract class ShapeBase
    {
        public Bounds Bounds {get;}
        public abstract float GetCenterHeight(Arda world, bool averageHeight, float averageSampleOffset = 3f);
        public abstract void ForEach(Action<int, int> action);

        public ShapeBase(Bounds bounds)
        {
            Bounds = bounds;
        }
    }
}
