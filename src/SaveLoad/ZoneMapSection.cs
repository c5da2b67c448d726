/*
 * Holds the array of zone sections that make up the saved zone map.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class ZoneMapSection : ISaveSection
    {
        public ZoneSection[] Zones;
    }
}
