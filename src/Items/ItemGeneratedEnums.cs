/*
 * Item classification enums: a type with explicit values, a rarity from Common to Rare, and a set.
 */
namespace IXNOREN.Items
{
    public enum ItemType
    {
        Unknown = 0,
        Resource = 1,
        Consumable = 2,
        Equipment = 3
    }

    public enum ItemRarity
    {
        Common,
        Uncommon,
        Rare,
    }

    public enum ItemSet
    {
        Generic
    }
}
