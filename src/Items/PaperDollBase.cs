/*
 * Builds an entity's equipment slots from the attach point components found under the entity, then
 * routes equip, unequip and lookup requests through them. Start fills two maps after the base
 * start: armed attach points, each paired with a PaperDollSlot, and unarmed attach points, kept
 * without slots. Equipping finds the slot named by the item's descriptor and hands the item and
 * that slot's attach point to PaperDollSlot. Lookups return null for slots the entity lacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Entities;

namespace IXNOREN.Items
{
    /// <summary>
    /// Base implementation of a paper doll. The relevant derived type should be chosen based
    /// on the entity type.
    /// </summary>
    public abstract class PaperDollBase : EntityBehaviour
    {
        protected virtual Dictionary<PaperDollSlotType, EquipmentAttachPoint> AttachPoints
        {
            get;
            set;
        } = new Dictionary<PaperDollSlotType, EquipmentAttachPoint>();

        protected virtual Dictionary<PaperDollSlotType, UnarmedEquipmentAttachPoint> UnarmedAttachPoints
        {
            get;
            set;
        } = new Dictionary<PaperDollSlotType, UnarmedEquipmentAttachPoint>();

        /// <summary>
        /// Filled alongside AttachPoints in PopulateAttachPoints, so each slot created there has a
        /// matching attach point.
        /// </summary>
        protected Dictionary<PaperDollSlotType, PaperDollSlot> Slots
        {
            get;
            set;
        } = new Dictionary<PaperDollSlotType, PaperDollSlot>();

        /*
         * Private
         */
        protected override void Start()
        {
            // Both maps are empty until this runs, so equip and lookup calls made before Start
            // find no slots.
            base.Start();
            PopulateAttachPoints();
            PopulateUnarmedAttachPoints();
        }

        private void PopulateAttachPoints()
        {
            EquipmentAttachPoint[] attachPoints = Entity.GetComponentsInChildren<EquipmentAttachPoint>();
            foreach (EquipmentAttachPoint attachPoint in attachPoints)
            {
                if (attachPoint.IsOnItemProxy)
                {
                    // These are registered by equipping an item to a valid slot.
                    continue;
                }
                else if (attachPoint.EquipmentSlot == PaperDollSlotType.None)
                {
                    // A None slot is logged and left unregistered, so no slot of that type exists.
                    Logger.Warning($"EquipmentAttachPoint '{attachPoint.gameObject.name}' on '{Entity.Id}' ({Entity.InstanceGuid}) assigned slot type of None. Is this correct?");
                }
                else if (AttachPoints.ContainsKey(attachPoint.EquipmentSlot))
                {
                    // Duplicates keep the first attach point returned and drop later ones, so
                    // child order decides which one is used.
                    Logger.Warning("Duplicate EquipmentAttachPoint '" + attachPoint.gameObject.name + "' found for slot '" + attachPoint.EquipmentSlot + "' on '" +
                                                    Entity.Id + "' (" + Entity.InstanceGuid + "). Ignoring extra attach point.");
                }
                else
                {
                    AttachPoints[attachPoint.EquipmentSlot] = attachPoint;
                    Slots[attachPoint.EquipmentSlot]        = new PaperDollSlot(this, attachPoint.EquipmentSlot);
                
                }
            }
        }

        private void PopulateUnarmedAttachPoints()
        {
            // Unlike the armed pass, proxy attach points are not filtered and no PaperDollSlot is
            // created.
            UnarmedEquipmentAttachPoint[] attachPoints = Entity.GetComponentsInChildren<UnarmedEquipmentAttachPoint>();
            foreach (UnarmedEquipmentAttachPoint attachPoint in attachPoints)
            {
                if (attachPoint.EquipmentSlot == PaperDollSlotType.None)
                {
                    Logger.Warning("EquipmentAttachPoint '" + attachPoint.name + "' assigned slot type of None. Is this correct?");
                }
                else if (UnarmedAttachPoints.ContainsKey(attachPoint.EquipmentSlot))
                {
                    Logger.Warning("Duplicate EquipmentAttachPoint found for slot '" + attachPoint.EquipmentSlot +  ".' Ignoring extra attach point.");
                }
                else
                {
                    UnarmedAttachPoints[attachPoint.EquipmentSlot] = attachPoint;
                }
            }
        }

        public virtual bool Equip(Item item)
        {
            if (item == null)
            {
                return false;
            }

            // Non-equippable items are rejected before the slot lookup, even when the descriptor
            // names a slot the doll has.
            if (!item.Descriptor.Equippable)
            {
                return false;
            }
            
            if (!Slots.ContainsKey(item.Descriptor.EquipSlot))
            {
                return false;
            }

            PaperDollSlotType slot = item.Descriptor.EquipSlot;
            // AttachPoints[slot] is read directly because PopulateAttachPoints adds a key to both
            // maps at once; the slot performs the actual equip and its result is returned.
            return Slots[slot].Equip(item, AttachPoints[slot]);
        }

        public virtual void Unequip(PaperDollSlotType slotType)
        {
            GetSlot(slotType)?.Unequip();
        }

        public virtual bool HasSlot(PaperDollSlotType slotType)
        {
            // Checks both maps, so a slot counts only when it also has an attach point.
            return Slots.ContainsKey(slotType) && AttachPoints.ContainsKey(slotType);
        }

        public virtual PaperDollSlot GetSlot(PaperDollSlotType slotType)
        {
            if (Slots.TryGetValue(slotType, out PaperDollSlot slot))
            {
                return slot;
            }

            return null;
        }

        public virtual EquipmentAttachPoint GetAttachPoint(PaperDollSlotType slotType)
        {
            if (AttachPoints.TryGetValue(slotType, out EquipmentAttachPoint attachPoint))
            {
                return attachPoint;
            }

            return null;
        }

        public virtual UnarmedEquipmentAttachPoint GetUnarmedAttachPoint(PaperDollSlotType slotType)
        {
            if (UnarmedAttachPoints.TryGetValue(slotType, out UnarmedEquipmentAttachPoint attachPoint))
            {
                return attachPoint;
            }

            return null;
        }

        public List<PaperDollSlotType> GetAllSlotTypes()
        {
            // Returns a new list of armed slot types; unarmed attach point slots are not included.
            return AttachPoints.Keys.ToList();
        }

        /// <summary>
        /// Will attempt to fetch an equipped WeaponItem if an entity
        /// has one equipped.
        /// </summary>
        public WeaponItem GetEquippedWeapon()
        {
            // Null when the right-hand slot is missing, empty or holds an item that is not a
            // WeaponItem.
            return GetSlot(PaperDollSlotType.HeldRight)?.ItemInstance as WeaponItem;
        }

        public ShieldItem GetEquippedShield()
        {
            // Same lookup for the left-hand slot, typed as ShieldItem.
            return GetSlot(PaperDollSlotType.HeldLeft)?.ItemInstance as ShieldItem;
        }
    }
}
