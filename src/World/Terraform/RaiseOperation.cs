using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Fills every cell in the shape up to one level above its lowest cell.
    /// </summary>
    public sealed class RaiseOperation : TerraformOperationBase
    {
        public float RaiseStrength { get; }

        public RaiseOperation(float strength)
        {
            RaiseStrength = strength;
        }

        public override (bool wasTerrainModified, List<TerraformAdjustment> adjustments) Execute(Arda world, ShapeBase shape)
        {
            var adjustments = new List<TerraformAdjustment>();

            //for tick only record terrain as modified if we are actually raising and moving towards the source height
            bool wasTerrainModified = false;

            //convert
            float deltaY = world.Terrain.Delta01(RaiseStrength);

            //find the raised height, and base it on minY
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            shape.ForEach((x, z) =>
            {
                float st = world.Terrain.GetHeight01(x, z);
                minY = Mathf.Min(minY, st);
                maxY = Mathf.Max(maxY, st);
            });
            // For example, a minimum of 0.2 with a delta of 0.1 gives 0.3. A cell at 0.25 rises to
            // 0.3 and a cell at 0.5 is unchanged.
            float raisedHeight = minY + deltaY;

            //foreach position we flatten, read it's height, and
            //set it to the raisedHeight if it is below it
            shape.ForEach((x, z) =>
            {
                float height = world.Terrain.GetHeight01(x, z);
                float heightDifference = 0f;

                //only raise flattened height to start height, never attempt to 'lower' it!
                if (height < raisedHeight)
                {
                    heightDifference = raisedHeight - height;
                    // Changes smaller than 0.0001 are skipped and are not counted as a
                    // modification. They are still listed in the adjustments.
                    if (!Utils.MathUtils.IsZero(heightDifference, 0.0001f))
                    {
                        world.Terrain.SetHeight(x, z, raisedHeight);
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
