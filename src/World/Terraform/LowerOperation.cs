using UnityEngine;
using System.Collections.Generic;

namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Caps every cell in the shape to one level below its highest cell, forming a flat top.
    /// </summary>
    public sealed class LowerOperation : TerraformOperationBase
    {
        public float LowerStrength { get; }

        public LowerOperation(float strength)
        {
            LowerStrength = strength;
        }

        public override (bool wasTerrainModified, List<TerraformAdjustment> adjustments) Execute(Arda world, ShapeBase shape)
        {
            var adjustments = new List<TerraformAdjustment>();

            //for tick only record terrain as modified if we are actually lowering and moving towards the source height
            bool wasTerrainModified = false;

            //convert
            float deltaY = world.Terrain.Delta01(LowerStrength);

            //find the flattened / lowered height based on the maxY
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            shape.ForEach((x, z) =>
            {
                float st = world.Terrain.GetHeight01(x, z);
                minY = Mathf.Min(minY, st);
                maxY = Mathf.Max(maxY, st);
            });
            // For example, a maximum of 0.6 with a delta of 0.1 gives 0.5. Cells at 0.55 and 0.6
            // drop to 0.5 and a cell at 0.3 is unchanged.
            float loweredHeight = maxY - deltaY;

            //foreach position we flatten, read it's height, and
            //set it to the loweredHeight if it is above it
            shape.ForEach((x, z) =>
            {
                float height = world.Terrain.GetHeight01(x, z);
                float heightDifference = 0f;

                //only lower flattened height to start height, never attempt to 'raise' it!
                if (loweredHeight < height)
                {
                    heightDifference = loweredHeight - height;
                    if (!Utils.MathUtils.IsZero(heightDifference, 0.0001f))
                    {
                        world.Terrain.SetHeight(x, z, loweredHeight);
                        wasTerrainModified = true;
                    }
                }

                //and track changes
                adjustments.Add(new TerraformAdjustment
                {
                    X = x,
                    Z = z,
                    Delta = heightDifference
                });
            });

            return (wasTerrainModified, adjustments);
        }
    }
}
