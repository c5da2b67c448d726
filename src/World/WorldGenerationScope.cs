/*
 * Pairs a zone with the module to run on it.
 */
namespace IXNOREN.World
{
    public sealed class WorldGenerationScope
    {
        public WorldZoneGenerator Zone;
        public WGModuleBase Module;
    }
}
