using System;

namespace IXNOREN.Items
{
    /// <summary>
    /// Item lifecycle callbacks. OnEnterInventory and OnLeaveInventory, and OnEquipped and
    /// OnUnequipped, are each meant as a pair.
    /// </summary>
    public interface IItemEventHandler
    {
        /// <summary>
        /// Called when the item is first created, either by being generated at runtime or loaded from a save.
        /// </summary>
        void OnCreation();
        
        /// <summary>
        /// Called when the item is destroyed, either by being removed from the game or by being destroyed in a special way, like through an ability or effect.
        /// </summary>
        void OnDestruction();

        /// <summary>
        /// Called when the item is used, either by using an ability that uses the item as a source or by using the item directly.
        /// </summary>
        void OnUsed();

        /// <summary>
        /// Called when the item enters an inventory.
        /// </summary>
        /// <param name="ownerInstanceGuid">The InstanceGuid of the entity that owns the inventory that the item is entering.</param>
        /// <param name="inventorySlotIndex">The inventory slot index that the item is being placed into.</param>
        void OnEnterInventory(Guid ownerInstanceGuid, int inventorySlotIndex);
        
        /// <summary>
        /// Called when the item leaves an inventory.  
        /// </summary>
        /// <param name="inventoryOwner">The Guid of the entity that owns the inventory the item is leaving.</param>
        void OnLeaveInventory(Guid inventoryOwner);

        /// <summary>
        /// Called when the item is equipped to an entity's paper doll.
        /// </summary>
        void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType);
        
        /// <summary>
        /// Called when the item is unequipped from a paper doll.
        /// </summary>
        void OnUnequipped();
    }
}
