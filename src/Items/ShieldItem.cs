/*
 * Keeps a shield's armed flag in step with its owner's armed state. Start subscribes OnEntityArmed
 * to the entity armed event, and OnDestroy removes it. Equipping arms the shield at once if the
 * owner is already armed or blocking, and unequipping disarms it. Each change re-runs
 * UpdateEquippedState, which moves the visual between the unarmed and armed attach points.
 */
using Animancer;
using System;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Audio;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public class ShieldItem : EquippedItem
    {
        public SurfaceMaterial    SurfaceType       = SurfaceMaterial.Wood;
        public WeaponAudioMap     AudioMap;

        public override bool CanBeArmed
        {
            get
            {
                return true;
            }
        }

        protected override void Start()
        {
            base.Start();

            Systems.Entities.Events.EntityArmedEvent += OnEntityArmed;

            // Keeps an inspector-assigned map and otherwise takes the WeaponAudioMap on this
            // GameObject, which may be null.
            AudioMap = AudioMap != null ? AudioMap : gameObject.GetComponent<WeaponAudioMap>();
        }

        protected virtual void OnDestroy()
        {
            Systems.Entities.Events.EntityArmedEvent -= OnEntityArmed;
        }

        public override void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            base.OnEquipped(paperDoll, slotType);

            // in case we're coming into a zone and are already armed, we need to update ourself
            if(EntityOwner.Context.IsArmed || EntityOwner.Context.IsBlocking)
            {
                OnArmed();
            }

            UpdateEquippedState();
        }

        public override void OnUnequipped()
        {
            base.OnUnequipped();

            OnDisarmed();
        }

        protected virtual void OnArmed()
        {
            // The shield event fires only on a real change, but the visual is re-placed on every
            // call.
            if(!IsArmed)
            {
                IsArmed = true;

                Systems.Items.Events.TriggerShieldArmedEvent(this);
            }

            UpdateEquippedState();
        }

        protected virtual void OnDisarmed()
        {
            if(IsArmed)
            {
                IsArmed = false;

                Systems.Items.Events.TriggerShieldDisarmedEvent(this);
            }

            UpdateEquippedState();
        }

        private void OnEntityArmed(Guid entityId, bool isArmed)
        {
            // Ignores other entities, states that would not change, and unequipped shields.
            if(entityId != EntityOwnerGuid || isArmed == IsArmed || !IsEquipped)
            {
                return;
            }

            if(isArmed)
            {
                OnArmed();
            }
            else
            {
                OnDisarmed();
            }
        }
    }
}
