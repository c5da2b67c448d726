using System;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.General.Behaviors;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public sealed class ItemProxy : IXNORENBehaviour, Interactables.IInteractable
    {
        // req overrides
        public override bool ShouldThrottle { get => true; }
        
        // cached
        public Item Item { get; set; }
        
        public bool AddRigidbody { get; set; }
        
        public bool RetargetBones { get; set; }

        public bool ShouldSparkle { get; set; }
        
        // running
        private Guid ItemGuid { get; set; }
        
        private Vector3 LastPosition { get; set; }
        
        /// <summary>
        /// The value -1 means the grid cell is not known yet; UpdateTracking fills GridX and GridZ
        /// on its first run.
        /// </summary>
        public int GridX { get; private set; } = -1;

        public int GridZ { get; private set; } = -1;

        /// <summary>
        /// ItemGuid is cached first because Track, Update and Untrack are all keyed on it. The
        /// collision lift runs before tracking, so the first grid entry uses the raised position.
        /// </summary>
        private void Start()
        {
            // cache
            ItemGuid = Item.InstanceGuid;
            
            // raise if needed
            AdjustPositionForCollision();
            
            // add to spatial grid tracker
            TrackInSpatialGrid();
            
            // add-ons
            if (AddRigidbody)
            {
                // Physics components are added in Start, after the lift, so the body begins from
                // the adjusted position.
                gameObject.AddComponent<Rigidbody>();
                gameObject.AddComponent<FallSafetyNet>();
            }

            // sparkle effect
            if (ShouldSparkle)
            {
                Systems.EffectLookup.InstantiateEffectPrefab(EffectPrefabType.ItemSparkleParticle, transform);
            }
        }

        private void AdjustPositionForCollision()
        {
            // Without a Collider nothing is moved.
            Collider itemCollider = gameObject.GetComponent<Collider>();
            if (itemCollider != null)
            {
                // The largest bounds dimension is used both as the overlap probe size and as the
                // lift. For example, bounds of (0.2, 0.5, 0.3) give 0.5. If a sphere check of that
                // size at the bounds center touches the Default or Terrain layers, the item rises
                // 0.5 units.
                float maxSize = itemCollider.bounds.size.Max();
                if (PhysicsUtils.IsThereSphereOverlap(itemCollider.bounds.center, maxSize, 
                        LayerMasks.Only(LayerMasks.Default, LayerMasks.Terrain)))
                {
                    // The lift is applied once and is not checked again.
                    transform.position += new Vector3(0, maxSize, 0);
                }
            }
        }

        private void TrackInSpatialGrid()
        {
            Scene.ItemTracker.SpatialGrid.Track(ItemGuid, transform.position.x, transform.position.z);
            LastPosition = transform.position;
        }

        private void OnDestroy()
        {
            // Untrack is given the current x and z, and the GridX and GridZ held here are not
            // used.
            Scene.ItemTracker.SpatialGrid.Untrack(ItemGuid, transform.position.x, transform.position.z);
        }

        private void Update()
        {
            // throttle if applicable
            if (IsThrottled()) return;
            // IsThrottled decides which frames skip the update. ShouldThrottle is true, so grid
            // updates do not necessarily run every frame.
            UpdateTracking();
        }

        private void UpdateTracking()
        {
            // initial
            if (GridX == -1 || GridZ == -1)
            {
                (int, int) xz = Scene.ItemTracker.SpatialGrid.GetCellIndex(LastPosition.x, LastPosition.z);
                // The first run resolves the cell from LastPosition, which Start set when tracking
                // began. This gives SpatialGrid.Update a valid old cell to move from.
                GridX = xz.Item1;
                GridZ = xz.Item2;
            }

            // exit conditions
            if (MathUtils.VectorEquals(LastPosition, transform.position)) return;
            
            // update
            (_, GridX, GridZ) = Scene.ItemTracker.SpatialGrid.Update(ItemGuid, GridX, GridZ, transform.position.x, transform.position.z);
            // LastPosition changes only after a move has been sent to the grid, so the
            // VectorEquals check compares against the last tracked position. SpatialGrid.Update
            // returns the new cell, which replaces GridX and GridZ; its first element is
            // discarded.
            LastPosition = transform.position;
        }

        #region Delegated to Base Item
        
        /// <summary>
        /// The interaction members forward to Item unchanged, so the proxy acts exactly as its item
        /// decides.
        /// </summary>
        public bool AllowProximityInteraction()
        {
            return Item.AllowProximityInteraction();
        }
        
        public string GetHoverText()
        {
            return Item.GetHoverText();
        }

        public Color GetOutlineColor()
        {
            return Item.GetOutlineColor();
        }

        public bool IsInteractable()
        {
            return Item.IsInteractable();
        }

        public bool OnInteract(Entity who, bool isPlayer)
        {
            // The event and the destroy happen only when the Item accepts the interaction. The
            // event is raised before Destroy, while the proxy still exists.
            if (!Item.OnInteract(who, isPlayer)) return false;
            Systems.Items.Events.TriggerItemPickedUpEvent(Item, who.InstanceGuid, isPlayer);
            Destroy(gameObject);
            return true;
        }

        public void OnInteractHoverEnter()
        {
            Item.OnInteractHoverEnter();
        }

        public void OnInteractHoverExit()
        {
            Item.OnInteractHoverExit();
        }

        public void OnInteractProximityEnter()
        {
            Item.OnInteractProximityEnter();
        }

        public void OnInteractProximityExit()
        {
            Item.OnInteractProximityExit();
        }
        
        #endregion
    }
}
