/*
 * Handles a weapon's armed state and swing hooks. Start subscribes to the swing-begin, swing-end
 * and entity-armed events, and OnDestroy unsubscribes from all three. Each handler filters on the
 * owner's guid and on being equipped. Equip, unequip and armed-event changes all go through
 * OnArmed and OnDisarmed. Those methods flip IsArmed, raise the weapon events and entity actions
 * only on a real change, then re-place the visual and toggle the secondary mode.
 */
using Animancer;
using System;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Audio;
using IXNOREN.Database.Models;
using IXNOREN.Entities;

namespace IXNOREN.Items
{
    public class WeaponItem : EquippedItem
    {
        // config data
        public float              Damage            = 1.0f;
        public DamageType         DamageType        = DamageType.Slash;
        public AttackStyle        AttackStyle       = AttackStyle.Slash;
        public SurfaceMaterial    SurfaceType       = SurfaceMaterial.Wood;
        public WeaponStanceStyle  StanceStyle       = WeaponStanceStyle.OneHanded;

        public float              MeleeRange        = 1.0f;

        public WeaponAudioMap     AudioMap;

        public override bool CanBeArmed
        {
            get
            {
                return true;
            }
        }

        public virtual WeaponSecondaryMode SecondaryMode
        {
            get
            {
                return WeaponSecondaryMode.None;
            }
        }

        protected bool IsSecondaryModeEnabled
        {
            get;
            private set;
        }

        protected override void Start()
        {
            base.Start();

            // These events carry any entity's id, so both swing handlers compare it with
            // EntityOwnerGuid.
            AnimationEvents.AttackSwingAnimationBeginEvent += OnAttackSwingAnimationBegin;
            AnimationEvents.AttackSwingAnimationEndEvent   += OnAttackSwingAnimationEnd;

            Systems.Entities.Events.EntityArmedEvent += OnEntityArmed;

            AudioMap = AudioMap != null ? AudioMap : gameObject.GetComponent<WeaponAudioMap>();
        }

        protected virtual void OnDestroy()
        {
            AnimationEvents.AttackSwingAnimationBeginEvent -= OnAttackSwingAnimationBegin;
            AnimationEvents.AttackSwingAnimationEndEvent   -= OnAttackSwingAnimationEnd;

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
            if(!IsArmed)
            {
                // The armed event and the ArmWeapon entity action fire only on the transition, so
                // repeated OnArmed calls raise them once.
                IsArmed = true;

                Systems.Items.Events.TriggerWeaponArmedEvent(this);
                EntityOwner.TriggerEntityAction(EntityActionType.ArmWeapon, this);
            }

            // UpdateEquippedState runs first, so the visual sits on the armed attach point before
            // listeners hear of the secondary mode.
            UpdateEquippedState();
            ToggleSecondaryMode(true);
        }

        protected virtual void OnDisarmed()
        {
            if(IsArmed)
            {
                IsArmed = false;

                Systems.Items.Events.TriggerWeaponDisarmedEvent(this);
                EntityOwner.TriggerEntityAction(EntityActionType.DisarmWeapon, this);
            }

            UpdateEquippedState();
            ToggleSecondaryMode(false);
        }

        /// <summary>
        /// Empty hook for subclasses; TerraformItem overrides it to terraform on each swing.
        /// </summary>
        protected virtual void OnSwingStart()
        {

        }

        protected virtual void OnSwingEnd()
        {

        }

        protected void ToggleSecondaryMode(bool toggleOn)
        {
            // Returns for weapons without a secondary mode or when nothing changes. For example,
            // TerraformItem raises the toggle event once with true on arming and once with false
            // on disarming.
            if(SecondaryMode == WeaponSecondaryMode.None || IsSecondaryModeEnabled == toggleOn)
            {
                return;
            }

            IsSecondaryModeEnabled = toggleOn;
            Systems.Items.Events.TriggerWeaponSecondaryModeToggle(this, SecondaryMode, IsSecondaryModeEnabled);
        }

        private void OnAttackSwingAnimationBegin(Guid entityId)
        {
            // A weapon whose GameObject is inactive, or that is not equipped on the swinging
            // entity, ignores the swing.
            if(!gameObject.activeSelf || !IsEquipped || entityId != EntityOwnerGuid)
            {
                return;
            }

            OnSwingStart();
        }

        private void OnAttackSwingAnimationEnd(Guid entityId)
        {
            if(!gameObject.activeSelf || !IsEquipped || entityId != EntityOwnerGuid)
            {
                return;
            }

            OnSwingEnd();
        }

        private void OnEntityArmed(Guid entityId, bool isArmed)
        {
            // Ignores other entities, unchanged states and unequipped weapons, so only the owner's
            // real changes arm or disarm.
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
