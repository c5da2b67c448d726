/*
 * Base behaviour for item parts that tracks the owning entity and the inventory and equipped flags
 * through virtual lifecycle hooks. Subclasses override the hooks, and the base versions are what
 * set the flags, so an override that skips base leaves them stale.
 */
using System;
using IXNOREN.General;

namespace IXNOREN.Items
{
    public abstract class ItemComponentBase : IXNORENBehaviour, IItemEventHandler
    {
        /// <summary>
        /// A GUID generated once per instance and returned on every read.
        /// </summary>
        public Guid InstanceGuid { get; } = Guid.NewGuid();
        
        public Guid OwnerEntityId { get; private set; }

        public Item Item
        {
            // Looked up with GetComponentInParent on every read, not cached, so the hierarchy is
            // searched each time.
            get => gameObject.GetComponentInParent<Item>();
        }

        public bool IsInInventory { get; protected set; }
        
        public bool IsEquipped { get; protected set; }

        public virtual void OnCreation()
        {
            // default: empty
        }

        public virtual void OnDestruction()
        {
            // default: empty
        }

        public virtual void OnUsed()
        {
            // default: empty
        }

        public virtual void OnEnterInventory(Guid ownerInstanceGuid, int inventorySlotIndex)
        {
            // The owner id is taken from the inventory's owner; inventorySlotIndex is not stored.
            OwnerEntityId = ownerInstanceGuid;
            IsInInventory = true;
        }

        /// <summary>
        /// The inventoryOwner argument is not used: leaving any inventory resets the owner to
        /// Guid.Empty.
        /// </summary>
        public virtual void OnLeaveInventory(Guid inventoryOwner)
        {
            OwnerEntityId = Guid.Empty;
            IsInInventory = false;
        }

        public virtual void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            IsEquipped = true;
        }

        public virtual void OnUnequipped()
        {
            IsEquipped = false;
        }
    }
}
