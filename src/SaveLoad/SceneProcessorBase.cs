/*
 * Shared machinery for the loader's processors. A processor turns its RunInternal iterator into
 * one step per Run call and tracks which distance bands of world segments have reported activated
 * entities. It also supplies the stage handlers: loading persisted entities, spawning the player
 * at a searched point, generating navigation, and finishing. It subscribes to segment activation
 * when constructed and unsubscribes in HandleFinished.
 */
using System.Collections.Generic;
using IXNOREN.World;
using IXNOREN.Database;
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad
{
    public sealed partial class SceneLoader
    {
        private abstract class SceneProcessorBase
        {
            /// <summary>
            /// Each flag starts true and is cleared by the matching segment activation event; the
            /// stages poll these flags.
            /// </summary>
            public bool WaitingForEntitiesNear { get; set; } = true;
            public bool WaitingForEntitiesMedium { get; set; } = true;
            public bool WaitingForEntitiesFar { get; set; } = true;

            protected abstract IEnumerable<bool> RunInternal();
            protected SceneLoader Parent { get; }
            private IEnumerator<bool> RunIter { get; set; }

            public SceneProcessorBase(SceneLoader parent)
            {
                Parent = parent;
                Parent.Systems.Entities.Events.SegmentEntitiesActivatedEvent += OnSegmentEntitiesActivated;
                // GetEnumerator runs none of RunInternal's body; its first statement executes on
                // the first MoveNext.
                RunIter = RunInternal().GetEnumerator();
            }

            /// <summary>
            /// A fresh enumerator's Current is false, so the first call advances it. Each call
            /// advances one yield and returns false. Once a true has been yielded, this call and
            /// later ones return true without advancing.
            /// </summary>
            public bool Run()
            {
                if (!RunIter.Current)
                {
                    RunIter.MoveNext();
                    return false;
                }
                return true;
            }

            protected void HandleLoadEntities(bool spawnPlayer)
            {
                // The flags are reset before loading so activations reported earlier do not end
                // the next wait early.
                WaitingForEntitiesNear = true;
                WaitingForEntitiesMedium = true;
                WaitingForEntitiesFar = true;

                //Load entities to be simulated
                if (spawnPlayer)
                {
                    SpawnPlayer(); //This should probably happen somewhere else, but for now this is the first persistent entity
                }
                // The context is disposed when the block ends, after every returned row has been
                // passed to LoadEntity.
                using (DatabaseContext db = new DatabaseContext())
                {
                    GetPersistentEntitiesCommand query = new GetPersistentEntitiesCommand(Parent.SceneToLoad);
                    query.RunCommand(db);
                    foreach (Database.Models.EntityInstance e in query.GetResults())
                    {
                        Parent.Systems.Entities.LoadEntity(e.guid, e.entity_id, e.Position, e.Rotation, e.Scale, e.data, e.has_spawned, Parent.WorkingScene);
                    }
                }
            }

            private void SpawnPlayer()
            {
                // An existing player means no second spawn, so repeated loads keep one player.
                if (GameManager.Instance.PlayerData.Player != null) { return; }

                //Find a good starting position
                var position = FindSpawnPosition().AddY(1f);

                //Spawn the player
                var player = GameManager.Instance.Entities.SpawnEntity(GameManager.Instance.InitialSpawnDescriptor.PlayerResourceId);
                player.gameObject.transform.position = position;
            }

            /// <summary>
            /// Picks a spawn point with fallbacks: the terrain center, then the start zone's
            /// center, then the first sample that passes the land and region filters. Example: a
            /// zone at origin (100, 200) sized 64 by 32 gives center values (132, 216) before they
            /// are passed to GetWorldPosition.
            /// </summary>
            private UnityEngine.Vector3 FindSpawnPosition()
            {
                var descriptor = GameManager.Instance.InitialSpawnDescriptor;
                var terrain = GameManager.Instance.Scenes.Main.World.Terrain;
                UnityEngine.Vector3 start = terrain.GetWorldPosition(terrain.WorldDimensions / 2, terrain.WorldDimensions / 2);

                var zone = Parent.Scene.World.ZoneMap.GetZone(descriptor.StartZone);
                if (zone == null)
                {
                    return start;
                }

                // Clear invalid region constraints
                if (!string.IsNullOrEmpty(descriptor.StartRegion) &&
                    !zone.HasRegion(descriptor.StartRegion))
                {
                    // Clearing an unknown region makes the loop below accept the first land
                    // candidate instead of never matching.
                    descriptor.StartRegion = null;
                }

                // Zone bounds
                int x0 = zone.OriginX;
                int x1 = x0 + zone.DimensionsX;
                int z0 = zone.OriginZ;
                int z1 = z0 + zone.DimensionsZ;

                // Initial fallback: zone center
                start = terrain.GetWorldPosition(
                    x0 + (x1 - x0) * 0.5f,
                    z0 + (z1 - z0) * 0.5f);

                UniformPoissonSampler2D sampler = new UniformPoissonSampler2D(GameManager.Instance.Random, 5f, x1 - x0, z1 - z0, x0, z0, 30);

                // If sampling fails, the zone center is used.
                if(!sampler.Generate())
                {
                    return start;
                }
                
                foreach (var xz in sampler.SamplesList)
                {
                    // Sample x and z are used as the point directly, and the height comes from the
                    // terrain at their truncated integer coordinates.
                    var point = new UnityEngine.Vector3(
                        xz.x,
                        terrain.GetHeight((int)xz.x, (int)xz.y),
                        xz.y
                    );

                    // Optional land filter
                    if (descriptor.ForceStartOnLand &&
                        Parent.Scene.WaterManager.IsPositionInWater(point, out _, out _, out _))
                    {
                        continue;
                    }

                    // If no region required, accept first valid land candidate
                    if (string.IsNullOrEmpty(descriptor.StartRegion))
                    {
                        start = point;
                        break;
                    }

                    RegionDescriptor region = Parent.Scene.World.RegionMap.GetRegionAt(point.x, point.z);

                    // The comparison ignores case; a point with no region gives null and never
                    // matches a set StartRegion.
                    if (string.Equals(
                            descriptor.StartRegion,
                            region?.Id,
                            System.StringComparison.OrdinalIgnoreCase))
                    {
                        start = point;
                        break;
                    }
                }

                // If no sample passed, start is still the zone center.
                return start;
            }

            protected void HandleNavigationGeneration()
            {
                Parent.Systems.World.Navigation.GenerateAll();
            }

            protected void HandleFinished()
            {
                // The name is copied because SceneToLoad is cleared before the log and the loaded
                // event use it.
                string sceneName = Parent.SceneToLoad; //cache
                // The timer is stopped first, so the logged milliseconds are the total load time
                // up to here.
                Parent.LoadTimer.Stop();
                Parent.WorkingScene.Ready = true;
                Parent.SceneToLoad = null;
                Parent.Systems.Entities.Events.SegmentEntitiesActivatedEvent -= OnSegmentEntitiesActivated;
                if (Parent.WorldGenerator != null)
                {
                    // Clearing the reference also makes a later GenerateWorld progress query
                    // return 0.
                    UnityEngine.Object.Destroy(Parent.WorldGenerator.gameObject);
                    Parent.WorldGenerator = null;
                }

                Logger.Info($"... Finished loading scene '{sceneName}' in {Parent.LoadTimer.ElapsedMilliseconds} ms.");
                // The second argument tells listeners whether this scene is the main one, compared
                // case-insensitively with MainId.
                Parent.Systems.Scenes.Events.TriggerSceneLoadedEvent(sceneName, string.Equals(sceneName, Parent.Systems.Scenes.MainId, System.StringComparison.OrdinalIgnoreCase));
            }

            private void OnSegmentEntitiesActivated(WorldSegmentDistance distance, List<(int segmentX, int segmentZ)> segments)
            {
                switch (distance)
                {
                    case WorldSegmentDistance.Near:
                        WaitingForEntitiesNear = false;
                        break;
                    case WorldSegmentDistance.Medium:
                        WaitingForEntitiesMedium = false;
                        break;
                    case WorldSegmentDistance.Far:
                        WaitingForEntitiesFar = false;
                        break;
                }
            }
        }
    }
}
