/*
 * Rendering kernel sizes, from Small up to VeryLarge.
 */
namespace IXNOREN.General.Rendering
{
    public enum KernelSize
    {
        Small,
        Medium,
        Large,
        VeryLarge
    }
}
