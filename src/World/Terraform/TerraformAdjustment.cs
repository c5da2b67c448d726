/*
 * Holds one visited cell's X, Z and its signed height change.
 */
namespace IXNOREN.World.Terraform
{
    public sealed class TerraformAdjustment
    {
        public int X;
        public int Z;
        public float Delta;
    }
}
