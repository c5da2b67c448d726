/*
 * Operations change heights over a shape and return a modified flag plus per-cell adjustments.
 */
using System.Collections.Generic;

namespace IXNOREN.World.Terraform
{
    public abstract class TerraformOperationBase
    {
        public abstract (bool wasTerrainModified, List<TerraformAdjustment> adjustments) Execute(Arda world, ShapeBase shape);
    }
}
