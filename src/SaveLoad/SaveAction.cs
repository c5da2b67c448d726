/*
 * Whether a save happens during world generation or at runtime.
 */
namespace IXNOREN.SaveLoad
{
    public enum SaveAction
    {
        WorldGeneration,
        Runtime
    }
}
