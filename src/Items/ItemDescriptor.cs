/*
 * Plain data component on an item prefab: Id keys the item dictionary, Name feeds hover text and
 * proxy names, StackSize caps Item.Count, and EquipSlot names the slot used when unequipping.
 */
using UnityEngine;
using IXNOREN.World;

namespace IXNOREN.Items
{
    public sealed class ItemDescriptor : IXNORENBehaviour
    {
        public Texture2D Icon;

        public string Id;
        public WorldSegmentDistance InMemoryRange;
        public string Name;
        public string Description;
        public string Flavor;
        public float Cooldown;
        public int StackSize;
        public ItemSet Set;
        public ItemType Type;

        public ItemRarity Rarity;
        public bool Equippable;
        public PaperDollSlotType EquipSlot;
    }
}
