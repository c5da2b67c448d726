/*
 * Flattens every cell of a shape to one target height, either the shape's unaveraged center height
 * or the height at a fixed source cell. Only cells that differ by more than a small tolerance are
 * written. Execute returns one adjustment per visited cell.
 */
using System.Collections.Generic;

namespace IXNOREN.World.Terraform
{
    public sealed class FlattenOperation : TerraformOperationBase
    {
        public FlattenType FlattenType { get; }
        public float FlattenStrength  { get; }
        public float StrengthExponent { get; }

        public int SourceX { get; }
        public int SourceZ { get; }

        public FlattenOperation(FlattenType type, float strength, float exponent, int sourceX, int sourceZ)
        {
            this.FlattenType = type;
            // Strength is kept in 0..1, so 1.4 becomes 1, and the exponent is kept in 1..10.
            this.FlattenStrength = UnityEngine.Mathf.Clamp01(strength); //100% flatten means all height samples already equal centerHeight
            this.StrengthExponent = UnityEngine.Mathf.Clamp(exponent, 1f, 10f);
            this.SourceX = sourceX;
            this.SourceZ = sourceZ;
        }

        public override (bool wasTerrainModified, List<TerraformAdjustment> adjustments) Execute(Arda world, ShapeBase shape)
        {
            var adjustments = new List<TerraformAdjustment>();

            // Any FlattenType other than Origin or Source leaves the target at 0.
            float centerHeight01 = 0f;
            if (FlattenType == FlattenType.Origin)
            {
                centerHeight01 = shape.GetCenterHeight(world, false);
            }
            else if (FlattenType == FlattenType.Source)
            {
                centerHeight01 = world.Terrain.GetHeight01(SourceX, SourceZ);
            }

            //for tick only record terrain as modified if we are actually flattening and moving towards the source height
            bool wasTerrainModified = false;

            //foreach position we flatten, read it's height, and
            //set it to the centerHeight
            shape.ForEach((x, z) =>
            {
                float startHeight01 = world.Terrain.GetHeight01(x, z);
                float flattenedHeight01 = centerHeight01;
                // Delta is target minus start, so cutting a 0.7 cell down to 0.5 records -0.2.
                float heightDelta = flattenedHeight01 - startHeight01;

                // Deltas that MathUtils.IsZero accepts at 0.0001 skip the write and leave the flag
                // alone, but they still produce an adjustment below.
                if (!Utils.MathUtils.IsZero(heightDelta, 0.0001f))
                {
                    world.Terrain.SetHeight(x, z, flattenedHeight01);
                    wasTerrainModified = true;
                }

                //and track changes
                adjustments.Add(new TerraformAdjustment
                {
                    X = x,
                    Z = z,
                    Delta = heightDelta
                });
            });

            return (wasTerrainModified, adjustments);
        }
    }
}
