/*
 * Runtime item instance that keeps its in-inventory, equipped and in-world states in step.
 * Inventory and equip changes arrive as On* calls, mostly from ItemEvents. Each call goes first to
 * SyncMonitor and then to every ItemComponentBase on the same GameObject, and only afterwards
 * updates IsInInventory or IsEquipped, so those hooks still see the previous state. Leaving an
 * inventory creates or reactivates a world proxy placed by a collision-checked drop search, and
 * entering one destroys it. Ownership is held both as a Guid and as a resolved CharacterEntity,
 * which also parents the transform.
 */
using Sirenix.Serialization;
using System;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Interactables;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public class Item : IXNORENBehaviour, IItemEventHandler, IInteractable
    {
        /// <summary>
        /// Identity that ItemGlobalTracker keys on and that SyncWithDatabase sends with each
        /// update.
        /// </summary>
        public Guid InstanceGuid;
        /// <summary>
        /// Kept in step with EntityOwner by SetEntityOwner and ClearEntityOwner; Guid.Empty means
        /// no owner.
        /// </summary>
        public Guid EntityOwnerGuid;
        public override bool ShouldThrottle => true;
        /// <summary>
        /// Reads through EntityOwner, so an owner must be set before this is used.
        /// </summary>
        public bool IsPlayer => EntityOwner.IsPlayer;
        public CharacterEntity EntityOwner { get; private set; }
        public ItemDescriptor Descriptor { get; set; }
        /// <summary>
        /// The setter clamps into 0..Descriptor.StackSize, so with a StackSize of 20, setting 25
        /// stores 20 and setting -3 stores 0; it needs Descriptor set, and writing StackCount
        /// directly skips the clamp.
        /// </summary>
        public int Count
        {
            get => StackCount;
            set => StackCount = Mathf.Clamp(value, 0, Descriptor.StackSize);
        }
        public int StackCount = 1;
        /// <summary>
        /// Created once in the constructor and never replaced; the lifecycle calls below are
        /// mirrored to it before the item components see them.
        /// </summary>
        public ItemSyncMonitor SyncMonitor { get; }
        /// <summary>
        /// Set by InstantiateOutOfInventoryProxy and cleared when the item enters an inventory.
        /// </summary>
        public ItemProxy Proxy { get; private set; }
        /// <summary>
        /// Template cloned for the in-world proxy; when it is null, no proxy is made on leaving an
        /// inventory.
        /// </summary>
        [OdinSerialize] public GameObject ProxyPrefab { get; private set; }
        [OdinSerialize] public bool AddRigidbodyToProxy = true;

        public bool IsInInventory { get; private set; }
        public bool IsEquipped { get; private set; }
        /// <summary>
        /// Holds PaperDollSlotType.None after OnUnequipped.
        /// </summary>
        public PaperDollSlotType EquippedTo { get; private set; }

        public Item()
        {
            SyncMonitor = new ItemSyncMonitor(this);
        }

        protected virtual void Start()
        {
            // A ProxyPrefab that is a scene object rather than a prefab asset is hidden so it only
            // serves as a clone source; clones are activated explicitly when created.
            if (ProxyPrefab != null && !ProxyPrefab.IsPrefab())
            {
                ProxyPrefab.SetActive(false);
            }
        }

        protected virtual void Update()
        {
            // ShouldThrottle is true, so the sync monitor only ticks on frames that IsThrottled
            // lets through.
            if (IsThrottled()) return;

            SyncMonitor.OnUpdate();
        }

        #region EVENTS

        public virtual void OnInvoke()
        {   
        }

        /// <summary>
        /// Clears the same fields as SetEntityOwner(Guid.Empty), but cannot be overridden and tells
        /// neither SyncMonitor nor the components.
        /// </summary>
        public void ClearEntityOwner()
        {
            transform.parent = null;
            EntityOwner = null;
            EntityOwnerGuid = Guid.Empty;
        }

        /// <summary>
        /// OnCreation, OnDestruction and OnUsed share one pattern: SyncMonitor first, then each
        /// ItemComponentBase on this GameObject in GetComponents order.
        /// </summary>
        public virtual void OnCreation()
        {
            SyncMonitor.OnCreation();

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnCreation();
        }

        public virtual void OnDestruction()
        {
            SyncMonitor.OnDestruction();

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnDestruction();
        }

        public virtual void OnUsed()
        {
            SyncMonitor.OnUsed();

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnUsed();
        }

        public virtual void OnEnterInventory(Guid ownerInstanceGuid, int inventorySlotIndex)
        {
            SetEntityOwner(ownerInstanceGuid);

            // A leftover world proxy is destroyed rather than hidden, so leaving the inventory
            // again clones a fresh one.
            if (Proxy != null)
            {
                Destroy(Proxy.gameObject);
                Proxy = null;
            }

            SyncMonitor.OnEnterInventory(ownerInstanceGuid, inventorySlotIndex);
            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnEnterInventory(ownerInstanceGuid, inventorySlotIndex);

            // Set last, so SyncMonitor and the components still read IsInInventory as false during
            // their callbacks.
            IsInInventory = true;
        }

        /// <summary>
        /// This overload lets GetDropLocation choose where the proxy lands; the other overload
        /// forces a position and rotation.
        /// </summary>
        public void OnLeaveInventory(Guid inventoryOwner)
        {
            HandleLeaveInventory(inventoryOwner);
        }

        public void OnLeaveInventory(Guid inventoryOwner, Vector3 position, Quaternion rotation)
        {
            HandleLeaveInventory(inventoryOwner, position, rotation);
        }

        protected virtual void HandleLeaveInventory(Guid inventoryOwner, Vector3? positionOverride = null,
            Quaternion? rotationOverride = null)
        {
            // An equipped item is unequipped first through ItemEvents, which calls OnUnequipped
            // synchronously; if the owner lookup or its paper doll comes back null, no unequip
            // event is sent and IsEquipped keeps its value.
            if (IsEquipped)
            {
                var entity = Scene.EntityTracker.Get(EntityOwnerGuid) as CharacterEntity;
                if (entity?.Inventory?.PaperDoll != null)
                {
                    Systems.Items.Events.TriggerItemUnequippedEvent(this, entity.Inventory.PaperDoll, Descriptor.EquipSlot);
                }
            }

            // Must run before SetEntityOwner(Guid.Empty), because GetDropLocation places the proxy
            // relative to EntityOwner, which that call clears.
            InstantiateOutOfInventoryProxy(inventoryOwner, positionOverride, rotationOverride);
            SetEntityOwner(Guid.Empty);
            SyncMonitor.OnLeaveInventory(inventoryOwner);

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnLeaveInventory(inventoryOwner);
            IsInInventory = false;
        }

        /// <summary>
        /// IsEquipped and EquippedTo change only after the monitor and components run; ItemEvents
        /// calls this from a delayed action.
        /// </summary>
        public virtual void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            SyncMonitor.OnEquipped(paperDoll, slotType);

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnEquipped(paperDoll, slotType);

            IsEquipped = true;
            EquippedTo = slotType;
        }

        public virtual void OnUnequipped()
        {
            SyncMonitor.OnUnequipped();

            var components = gameObject.GetComponents<ItemComponentBase>();
            foreach (var component in components) component.OnUnequipped();

            IsEquipped = false;
            EquippedTo = PaperDollSlotType.None;
        }

        /// <summary>
        /// A real Guid resolves the owner through Scene.EntityTracker and parents the item under
        /// its inventory ContentsObject, or under the entity itself when either of those is null;
        /// Guid.Empty detaches the item to the scene root.
        /// </summary>
        protected virtual void SetEntityOwner(Guid ownerInstanceGuid)
        {
            if (ownerInstanceGuid != Guid.Empty)
            {
                EntityOwnerGuid = ownerInstanceGuid;
                EntityOwner = Scene.EntityTracker.Get(EntityOwnerGuid) as CharacterEntity;
                transform.parent = EntityOwner.Inventory?.ContentsObject?.transform ?? EntityOwner.transform;
                // Sets the world position, not the local one, to the origin.
                transform.position = new Vector3(0, 0, 0);
            }
            else
            {
                transform.parent = null;
                EntityOwnerGuid = Guid.Empty;
                EntityOwner = null;
            }
        }

        /// <summary>
        /// Reuses an existing proxy by reactivating it, which keeps its old placement; otherwise it
        /// clones ProxyPrefab, places the clone by override or by drop search, and attaches a new
        /// ItemProxy.
        /// </summary>
        private void InstantiateOutOfInventoryProxy(Guid inventoryOwner, Vector3? positionOverride = null, Quaternion? rotationOverride = null)
        {
            if (ProxyPrefab == null) return;

            if (Proxy != null)
            {
                Proxy.gameObject.SetActive(true);
                return;
            }

            var proxyGo = Instantiate(ProxyPrefab);
            proxyGo.name = Descriptor.Name + "Proxy";
            // Clones of a deactivated scene template start inactive, so activation has to be
            // explicit.
            proxyGo.SetActive(true);

            // The drop search gets the new clone so its bounds can be measured.
            var pos = positionOverride ?? GetDropLocation(inventoryOwner, proxyGo);
            var rot = rotationOverride ?? Quaternion.identity;
            proxyGo.transform.position = pos;
            proxyGo.transform.rotation = rot;
            
            
            Proxy = proxyGo.AddComponent<ItemProxy>();
            Proxy.Item = this;

            Proxy.AddRigidbody = AddRigidbodyToProxy;
            // Only proxies dropped from an owner get ShouldSparkle; with Guid.Empty it keeps its
            // default.
            if (inventoryOwner != Guid.Empty) Proxy.ShouldSparkle = true;
        }

        private Vector3 GetDropLocation(Guid inventoryOwner, GameObject proxyGo)
        {
            // Falls back to looking up inventoryOwner when no owner is set; the later lines read
            // that resolved owner.
            var owner = EntityOwner ?? Systems.Entities.GetEntity(inventoryOwner);
            if (owner == null)
            {
                Logger.Error("Dropping item from owner NULL.");
                return Vector3.zero;
            }

            // The start point is one unit above the owner plus two units along its forward
            // direction flattened to the ground plane, so an owner at the origin facing +z gives
            // (0, 1, 2). That value is returned when either bounds cannot be computed, and each
            // failed direction test leaves it unchanged.
            var ownerPos = owner.transform.position + new Vector3(0f, 1f, 0f);
            var forwardAdjustment = new Vector3(owner.transform.forward.x, 0f, owner.transform.forward.z).normalized * 2f;

            var desiredPosition = ownerPos + forwardAdjustment;

            var gotBoundsA = PhysicsUtils.CalculateEnvelopingBox(owner.gameObject, out var ownerBounds, false);
            var gotBoundsB = PhysicsUtils.CalculateEnvelopingBox(proxyGo, out var proxyBounds, false);

            if (gotBoundsA && gotBoundsB)
            {
                // A dead owner gets up to five random horizontal directions; if all are blocked,
                // the item drops at the owner's position lifted one unit.
                if (owner is { Stats: { IsAlive: false } })
                {
                    for (int i = 0; i < 5; i++)
                    {
                        var random = new Vector3(Systems.Random.NextFloat(), 0f, Systems.Random.NextFloat()).normalized;
                        if (GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, random, ref desiredPosition))
                            return desiredPosition;
                    }

                    return ownerPos;
                }

                // A living owner tries forward, right, left and back in that order; up is tried
                // last, but its result is ignored, so desiredPosition keeps its earlier value if
                // up is blocked too.
                if (GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, owner.transform.forward, ref desiredPosition))
                    return desiredPosition;

                if (GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, owner.transform.right, ref desiredPosition))
                    return desiredPosition;

                if (GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, -owner.transform.right, ref desiredPosition))
                    return desiredPosition;

                if (GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, -owner.transform.forward, ref desiredPosition))
                    return desiredPosition;

                GetDropLocationInDirection(ref ownerBounds, ref proxyBounds, owner.transform.up, ref desiredPosition);
                return desiredPosition;
            }

            return desiredPosition;
        }

        /// <summary>
        /// Places the proxy beyond the owner's box along direction and rejects the spot when a
        /// 1.5-unit ray from the box edge hits anything, unless force is set; desiredPosition is
        /// written only on success.
        /// </summary>
        private bool GetDropLocationInDirection(ref Bounds ownerBounds, ref Bounds proxyBounds, Vector3 direction, ref Vector3 desiredPosition, bool force = false)
        {
            var furthestSide = Mathf.Max(proxyBounds.extents.x, proxyBounds.extents.z);
            var ownerDistance = 1.25f;

            var colliderMargin = ownerDistance + furthestSide;
            // padding works out to 1.25 plus twice the proxy's larger horizontal extent; extents
            // of 0.5 and 0.3 give a margin of 1.75 and a padding of 2.25.
            var padding = colliderMargin + (colliderMargin - ownerDistance);

            // Nearest point of the owner's box to a point one unit from its center along
            // direction; when the box is wider than one unit, this point lies inside it.
            var closestPoint = ownerBounds.ClosestPoint(ownerBounds.center + direction);
            var instantiatePosition = closestPoint + proxyBounds.center + (direction * padding);

            var newBoundForCheck = proxyBounds;
            newBoundForCheck.center = instantiatePosition;

            if (Physics.Raycast(closestPoint, direction, 1.5f) && !force)
            {
                return false;
            }

            desiredPosition = instantiatePosition;
            return true;
        }

        #endregion

        public void SyncWithDatabase()
        {
            // Only enqueues the update on the database command pool, and Count is copied into the
            // command now, so later changes to the stack are not part of it.
            Systems.Database.CommandPool.EnqueueCommand(new Database.UpdateItemInstanceCommand(
                itemInstanceGuid: InstanceGuid,
                scene: Scene,
                updatedStacksCount: Count));
        }

        #region INTERACTABLE

        /// <summary>
        /// Items inside an inventory cannot be picked up by proximity or by interaction.
        /// </summary>
        public bool AllowProximityInteraction()
        {
            return !IsInInventory;
        }

        public string GetHoverText()
        {
            // A stack of three shows as "Name x3"; a single item shows just the name.
            if (StackCount > 1)
            {
                return $"{Descriptor.Name} x{StackCount}";
            }

            return Descriptor.Name;
        }

        public Color GetOutlineColor()
        {
            return Color.black;
        }

        public bool IsInteractable()
        {
            return !IsInInventory;
        }

        /// <summary>
        /// isPlayer is not used; the result is whatever TransferToInventory returns.
        /// </summary>
        public bool OnInteract(Entity who, bool isPlayer)
        {
            return Systems.Items.TransferToInventory(this, who);
        }

        public void OnInteractHoverEnter()
        {
        }

        public void OnInteractHoverExit()
        {
        }

        public void OnInteractProximityEnter()
        {
        }

        public void OnInteractProximityExit()
        {
        }

        #endregion
    }
}
