/*
 * Asset groups for entities, such as player, trees, buildables, characters and vehicles, with
 * Unknown first.
 */
using IXNOREN.Entities.Character;

namespace IXNOREN.Entities
{
    public enum EntitySet
    {
        Unknown,
        Player,
        Trees,
        Buildables,
        NatureClutter,
        Characters,
        Rocks,
        Crystals,
        General,
        Vehicles
    }
}
