using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;
using Random = UnityEngine.Random;

namespace IXNOREN.World
{
    /// <summary>
    /// This texture is designed to layer between the Terrain and the resulting Mesh. This textures is used and exists only on the graphics thread. Prevents detail from generating on terrain where objects may be intending to exist with collidable meshes.
    /// This is useful when an object generates collision data during gameplay and still need the terrain to not generate detail within the colliders inclusive of navmesh agents having reliable determinism. 
    /// </summary>
    public sealed class DetailBlockerTexture : DynamicTerrainTexture
    {
        private Vector3 LastUpdatePosition;
        private bool HasBuildableBeenBuilt;
        
        private Dictionary<Guid, CachedBlockerBounds> LocalBoundsCache = new Dictionary<Guid, CachedBlockerBounds>();
        
        /// <summary>
        /// A 64 by 64 single-channel mask; white means nothing is blocked.
        /// </summary>
        public DetailBlockerTexture(Scene scene) : base(scene, 64, 64, TextureFormat.R8)
        {
            // Default texture is supposed to not have anything blocked
            TextureUtils.Clear(Texture, Color.white);
            Texture.Apply();
            
            // The subscription keeps this object reachable from the event, so the finalizer cannot
            // run while the event source is alive.
            GameManager.Instance.Build.Events.BuildableBuiltEvent += OnBuildableBuilt;
        }

        ~DetailBlockerTexture()
        {
            GameManager.Instance.Build.Events.BuildableBuiltEvent -= OnBuildableBuilt;
        }

        /// <summary>
        /// The cache is rebuilt only after the camera moves or something is built, and the mask is
        /// repainted only when the set of blockers actually changed.
        /// </summary>
        public override void OnUpdate(float delta)
        {
            if (!RequiresUpdate()) return;
            if (!RefreshLocalBoundsCache()) return;
            
            // From here, repaint the entire mask.
            RepaintBlockers();
        }



        private bool RequiresUpdate()
        {
            // If camera has moved more than 1 meter, return true
            Vector3 cameraPosition = CameraUtils.GetPrimaryCamera().transform.position;
            float distance = Vector3.Distance(LastUpdatePosition, cameraPosition);
            if (HasBuildableBeenBuilt || distance > 1)
            {
                HasBuildableBeenBuilt = false;
                // Recording the position here makes the next overlap query centre on the current
                // camera.
                LastUpdatePosition = cameraPosition;
                return true;
            }

            return false;
        }


        private bool RefreshLocalBoundsCache()
        {
            // Refresh local bounds.
            foreach (KeyValuePair<Guid, CachedBlockerBounds> blockerBoundsPair in LocalBoundsCache)
            {
                // Every entry is first marked non-local; entries not seen again in this pass are
                // removed below.
                blockerBoundsPair.Value.SetIsLocal(false);
            }
            
            // List of entities that hide detail in the area.
            List<(Guid Guid, float X, float Z)> overlapped = Scene.EntityTracker.SpatialGrid.OverlapCircle(LastUpdatePosition.x, LastUpdatePosition.z, 32f);
            List<Entity> localBlockingEntities = new List<Entity>();
            foreach ((Guid Guid, float X, float Z) o in overlapped)
            {
                Entity entity = Scene.EntityTracker.Get(o.Guid);
                if (entity.gameObject.HasComponent<HidesDetailLayer>())
                {
                    localBlockingEntities.Add(entity);
                }
            }

            bool cacheModified = false;
            foreach (Entity entity in localBlockingEntities)
            {
                if (!LocalBoundsCache.ContainsKey(entity.InstanceGuid))
                {
                    // Bounds are captured once per entity and never refreshed while it stays in
                    // range.
                    Bounds? worldBounds = entity.gameObject.GetEntireRenderBounds();
                    if (worldBounds != null)
                    {
                        LocalBoundsCache[entity.InstanceGuid] = new CachedBlockerBounds()
                        {
                            Bounds = worldBounds.Value,
                            IsLocal = true,
                        };
                        cacheModified = true;
                    }
                    else
                    {
                        Logger.Warning("Entity with HidesDetailLayer component is missing render bounds.");
                        // The component is removed so the entity is not rechecked and warned about
                        // on every refresh.
                        entity.gameObject.RemoveComponent<HidesDetailLayer>();
                    }
                }
                else
                {
                    LocalBoundsCache[entity.InstanceGuid].SetIsLocal(true);
                }
            }
            
            // Remove non-local entities...
            List<Guid> nonLocalGuids = new List<Guid>(LocalBoundsCache.Count);
            foreach (KeyValuePair<Guid,CachedBlockerBounds> blockerBoundsPair in LocalBoundsCache)
            {
                if (!blockerBoundsPair.Value.IsLocal)
                {
                    nonLocalGuids.Add(blockerBoundsPair.Key);
                    cacheModified = true;
                }
            }

            foreach (Guid guid in nonLocalGuids)
            {
                LocalBoundsCache.Remove(guid);
            }

            // True when any entry was added or dropped; a pass that only re-marks existing entries
            // returns false.
            return cacheModified;
        }

        private void RepaintBlockers()
        {
            
        }

        
        private void OnBuildableBuilt(string buildableId, Guid entityInstanceGuid, Vector3 position)
        {
            HasBuildableBeenBuilt = true;
        }


        private sealed class CachedBlockerBounds
        {
            public Bounds Bounds;
            public bool IsLocal;
            public void SetIsLocal(bool isLocal) => IsLocal = isLocal;
        }
    }
}
