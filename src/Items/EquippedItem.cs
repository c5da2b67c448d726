using MessagePack;
using IXNOREN.Animation;
using IXNOREN.Audio;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.Utils;
using IXNOREN.World;
using UnityEngine;

namespace IXNOREN.Items
{
    public enum WeaponStanceStyle
    {
        OneHanded,
        TwoHanded,
    }

    public static class WeaponStanceStyleExtensions
    {
        /// <summary>
        /// Any value not handled below falls back to one-handed.
        /// </summary>
        public static StanceState ToStanceState(this WeaponStanceStyle style)
        {
            switch(style)
            {
                default:
                case WeaponStanceStyle.OneHanded:
                    return StanceState.OneHanded;

                case WeaponStanceStyle.TwoHanded:
                    return StanceState.TwoHanded;
            }
        }
    }

    /// <summary>
    /// An item that attaches a visual to its owner's paper doll; items that can be armed switch
    /// between an unarmed and an armed attach point.
    /// </summary>
    public abstract class EquippedItem : Item
    {
        /// <summary>
        /// Whether the item can be put into an ARMED state.
        /// </summary>
        public abstract bool CanBeArmed { get; }

        /// <summary>
        /// Whether the equip item is in its ARMED state.
        /// </summary>
        public bool IsArmed { get; protected set; }

        public GameObject      EquippedPrefab;
        
        // The instance of the equipped prefab, if the item is currently equipped.
        [HideInInspector]
        public GameObject      EquippedInstance;

        /// <summary>
        /// Whether the equipped item's visual should be retargeted to the character's skeleton after being attached.
        /// 
        /// This is useful only in the case that the mesh actually has its own armature.
        /// </summary>
        public bool            RetargetBones; 

        public override void OnInvoke()
        {
            base.OnInvoke();

            if(IsEquipped)
            {
                // A second invoke on an equipped item unequips it, so invoking toggles.
                EntityOwner?.Inventory?.PaperDoll?.Unequip(Descriptor.EquipSlot);
            }
            else
            {
                EntityOwner?.Inventory?.PaperDoll?.Equip(this);
            }

            // No null check here, unlike the calls above, so this needs an owner.
            EntityOwner.TriggerEntityAction(EntityActionType.Equip);
        }

        protected void UpdateEquippedState()
        {
            // Items with no visual prefab never create or destroy an instance.
            if(EquippedPrefab == null)
            {
                return;
            }

            if(IsEquipped)
            {
                UpdateToEquippedState();
            }
            else
            {
                UpdateToUnequippedState();
            }
        }

        /// <summary>
        /// Update the equip item to the state where its equipped on an entity.
        /// </summary>
        private void UpdateToEquippedState()
        {
            PaperDollBase paperDoll = EntityOwner.Inventory.PaperDoll;

            // Items that can be armed use the unarmed attach point until they are armed; items
            // that cannot be armed always use the main attach point.
            Transform attachPoint = CanBeArmed && !IsArmed 
                ? paperDoll.GetUnarmedAttachPoint(EquippedTo)?.transform
                : paperDoll.GetAttachPoint(EquippedTo)?.transform;

            // Without an attach point the instance is not created, so an existing instance keeps
            // its old parent.
            if(attachPoint == null)
            {
                Logger.Error($"Failed to retrieve equipped attach point for item '{Descriptor.Id}' on '{EntityOwner.Id}' ({EquippedTo})");
                return;
            }

            // The instance is reused if it exists, so re-parenting here moves the same object
            // between the carried and ready poses.
            CreateEquippedInstance();
            EquippedInstance.transform.parent = attachPoint;
            EquippedInstance.transform.localPosition = Vector3.zero;
            EquippedInstance.transform.localRotation = Quaternion.identity;
            EquippedInstance.transform.localScale = Vector3.one;

            if(IsArmed)
            {
                var otherAttachPoints = EquippedInstance.GetComponentsInChildren<EquipmentAttachPoint>(true);

                if(otherAttachPoints != null && otherAttachPoints.Length > 0)
                {
                    foreach(var ap in otherAttachPoints)
                    {
                        if(!ap.IsOnItemProxy)
                        {
                            continue;
                        }

                        // adjust the position of the the main equipped item based on the offset of an additional attach point
                        if((IsArmed && ap.UseForArmedState) || (!IsArmed && ap.UseForDisarmedState))
                        {
                            // Shifts the item by the offset from its root to the proxy point. For
                            // example, root at (0,1,0) and proxy at (0,1.2,0) moves it to
                            // (0,0.8,0). With several matching points the shifts add up.
                            EquippedInstance.transform.position += (EquippedInstance.transform.position - ap.transform.position);
                        }
                    }
                }
            }
            else
            {
                // Only the first unarmed proxy point found is applied.
                var otherAttachPoint = EquippedInstance.GetComponentInChildren<UnarmedEquipmentAttachPoint>(true);
                if(otherAttachPoint != null)
                {
                    EquippedInstance.transform.position += (EquippedInstance.transform.position - otherAttachPoint.transform.position);
                }
            }
        }

        /// <summary>
        /// Create the in-game visual representation of the equip item and initialize it.
        /// </summary>
        private void CreateEquippedInstance()
        {
            // At most one instance exists per item, so repeated state updates do not create
            // duplicates.
            if(EquippedInstance != null)
            {
                return;
            }

            EquippedInstance = GameObject.Instantiate(EquippedPrefab);
            EquippedInstance.name = $"{Descriptor.Name} (Equipped)";
            EquippedInstance.SetActive(true);

            // setup all components on item
            var components = EquippedInstance.GetComponentsInChildren<EquipmentComponentBase>(true);
            if(components != null)
            {
                foreach(var component in components)
                {
                    // Each equipment component is told its owning entity and this item, so it can
                    // act for them.
                    component.EntityId = EntityOwnerGuid;
                    component.Item = this;
                }
            }

            // ensure no colliders are blocking anything
            Collider[] colliders = EquippedInstance.GetComponentsInChildren<Collider>(true);
            if(colliders != null)
            {
                foreach(var collider in colliders)
                {
                    // Every collider moves to the IgnoreRaycast layer. Colliders without a Rigidbody
                    // on the same object become triggers, so they do not block movement.
                    collider.gameObject.layer = (int)LayerMasks.IgnoreRaycast;

                    if(collider.gameObject.GetComponent<Rigidbody>() == null)
                    {
                        collider.isTrigger = true;
                    }
                }
            }

            if(RetargetBones)
            {
                RetargetProxyBones(EquippedInstance, EntityOwner);
            }
        }

        private void RetargetProxyBones(GameObject proxyGo, CharacterEntity character)
        {
            // Bones are taken from the first skinned mesh under the character's animator.
            SkinnedMeshRenderer entityRenderer = character.Animator?.gameObject?.GetComponentInChildren<SkinnedMeshRenderer>();

            if(entityRenderer == null)
            {
                Logger.Warning($"Failed to retarget the bones of the proxy mesh for the equipped item '{Descriptor.Name}' ({Descriptor.Id}) on entity '{character.Id}'");
                return;
            }

            BoneRetargeter.Retarget(proxyGo.GetComponentInChildren<SkinnedMeshRenderer>(), entityRenderer, false);
        }

        /// <summary>
        /// Update the equip item to the state where its not equipped on an entity.
        /// </summary>
        private void UpdateToUnequippedState()
        {
            // destroy the instance of the equipped item if it exists
            if(EquippedInstance != null)
            {
                // Destroyed at once rather than at the end of the frame, so a later equip in the
                // same frame creates a fresh instance.
                GameObject.DestroyImmediate(EquippedInstance);
                EquippedInstance = null;
            }
        }
    }
}
