/*
 * Keeps up to MaxConcurrentSpawns live spawns drawn from a weighted pool, schedules them on the
 * scene's game clock, and can destroy its own entity once MaxLifetimeSpawns is reached. Its
 * progress is held in synced fields: the initial-burst flag, lifetime count, next spawn hour,
 * pending count and a tracked-guid string. The load callback of TrackedGuids rebuilds
 * TrackedSpawns from that string. FixedUpdate checks scene readiness, throttling, any in-flight
 * spawn and capacity, schedules one spawn when none is pending, and spawns once the clock reaches
 * the scheduled hour. The spawn callbacks record results and clear ActivelySpawning.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Items;
using IXNOREN.Utils;
 
namespace IXNOREN.Entities
{
    public sealed class PersistentSpawner : SpawnerBehaviour, ISyncedComponent
    {
        public override bool ShouldThrottle => true;

        public int MaxConcurrentSpawns = 1;

        public bool LimitLifetimeSpawns;
        public int MaxLifetimeSpawns = 10;

        public int MinBurstSpawnsAtStart = 1;
        public int MaxBurstSpawnsAtStart = 1;

        public float MinSpawnDelay = 12f;
        public float MaxSpawnDelay = 24f;

        public WeightedSpawnPool SpawnPool = new WeightedSpawnPool();

        /// <summary>
        /// Each entry holds a spawned guid plus true for an entity or false for an item. Prefab
        /// spawns are never added.
        /// </summary>
        private List<(Guid, bool)> TrackedSpawns = new List<(Guid, bool)>();
        /// <summary>
        /// Set whenever TrackedSpawns changes. UpdateTrackedGuids rewrites the synced string only
        /// while this is set, then clears it.
        /// </summary>
        private bool AreTrackedSpawnsDirty = false;

        private bool IsSpawnScheduled => SpawnCount.Value > 0;

        private SyncedBool HasSpawnedInitial = new SyncedBool();
        private SyncedInt LifetimeSpawns = new SyncedInt();
        private SyncedFloat NextSpawnAtHour = new SyncedFloat();
        private SyncedInt SpawnCount = new SyncedInt();
        private SyncedString TrackedGuids = new SyncedString();

        /// <summary>
        /// Set once SpawnIndividual is requested and cleared by any spawn callback. It keeps
        /// FixedUpdate from requesting more spawns while one is still in flight.
        /// </summary>
        private bool ActivelySpawning;

        public PersistentSpawner()
        {
            // The load callback is hooked in the constructor, so it exists from the moment the
            // component is created.
            TrackedGuids.OnValueLoaded = OnLoadedTrackedGuids;
        }

        protected override void Start()
        {
            base.Start();

            SpawnPool.Prepare();

            //
            // NOTE: Spawn initial following Spawner World-Load or Item-Load.
            //
            if (!HasSpawnedInitial.Value)
            {
                // Equal bounds skip the random call. For example, Min 1 and Max 3 gives a burst of
                // 1, 2 or 3 spawns, inclusive. NextSpawnAtHour is not set here.
                SpawnCount.Value = MinBurstSpawnsAtStart == MaxBurstSpawnsAtStart
                    ? MinBurstSpawnsAtStart
                    : Systems.Random.NextInclusiveRange(MinBurstSpawnsAtStart, MaxBurstSpawnsAtStart);
                HasSpawnedInitial.Value = true;
            }
        }

        private void FixedUpdate()
        {
            if (!SceneReady())
            {
                return;
            }

            if (IsThrottled())
            {
                return;
            }

            if (ActivelySpawning)
            {
                return;
            }

            if (!HasSpawnCapacity())
            {
                return;
            }

            if (!IsSpawnScheduled)
            {
                // A single spawn is scheduled only when nothing is pending. At clock hour 100 with
                // delays of 12 to 24, it falls at hour 112 to 124.
                CalculateNextSpawn();
            }

            // Runs every step. SpawnObjects returns early until the scheduled hour arrives.
            SpawnObjects();
        }

        private bool HasSpawnCapacity()
        {
            if (AtEndOfLife())
            {
                return false;
            }

            RefreshTrackedSpawns();
            return TrackedSpawns.Count < MaxConcurrentSpawns;
        }

        private bool AtEndOfLife()
        {
            // Disables this component and destroys the spawner's own entity. Returning true stops
            // any further spawning.
            if (LimitLifetimeSpawns && LifetimeSpawns.Value >= MaxLifetimeSpawns)
            {
                enabled = false;
                Systems.Entities.DestroyEntity(EntityGuid, Scene, 0);
                return true;
            }

            return false;
        }

        private void RefreshTrackedSpawns()
        {
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = TrackedSpawns.Count - 1; i >= 0; i--)
            {
                Guid spawnedGuid = TrackedSpawns[i].Item1;
                bool isEntity = TrackedSpawns[i].Item2;

                if (isEntity)
                {
                    Entity entity = Scene.EntityTracker.Get(spawnedGuid);
                    if (entity == null)
                    {
                        TrackedSpawns.RemoveAt(i);
                        AreTrackedSpawnsDirty = true;
                    }
                }
                else
                {
                    // Items are looked up in the global item tracker, whereas entities use this
                    // scene's tracker. An item without a Proxy counts as gone.
                    global::IXNOREN.Items.Item item = Systems.Items.GlobalItemTracker.Get(spawnedGuid);
                    if (item == null || item.Proxy == null)
                    {
                        TrackedSpawns.RemoveAt(i);
                        AreTrackedSpawnsDirty = true;
                    }
                }
            }

            // The synced string is rewritten only if an entry was removed or added since the last
            // write.
            UpdateTrackedGuids();
        }

        private void CalculateNextSpawn()
        {
            NextSpawnAtHour.Value = Scene.Clock.TotalElapsedHours + Systems.Random.NextInclusiveRange(MinSpawnDelay, MaxSpawnDelay);
            SpawnCount.Value = 1;
        }

        private void SpawnObjects()
        {
            if (SpawnCount.Value == 0 ||
                Scene.Clock.TotalElapsedHours < NextSpawnAtHour.Value)
            {
                return;
            }

            // Capacity is checked once, before the loop. A burst of 3 with MaxConcurrentSpawns 1
            // therefore requests all three spawns in this pass. A null selection is skipped and
            // not counted.
            for (int i = 0; i < SpawnCount.Value; i++)
            {
                SpawnDescriptor spawn = SpawnPool.Select(Systems.Random);
                if (spawn != null)
                {
                    SpawnIndividual(spawn, Systems.Random);
                    ActivelySpawning = true;
                }
            }

            // Reset even when every selection was null, so the next step schedules a fresh spawn.
            SpawnCount.Value = 0;
        }

        /// <summary>
        /// A null entity is not tracked or counted, but the flag is still cleared so spawning can
        /// resume.
        /// </summary>
        protected override void OnEntitySpawned(Entity entity)
        {
            if (entity != null)
            {
                TrackedSpawns.Add((entity.InstanceGuid, true));
                AreTrackedSpawnsDirty = true;
                LifetimeSpawns.Value += 1;
            }

            ActivelySpawning = false;
        }

        protected override void OnItemSpawned(global::IXNOREN.Items.Item item)
        {
            if (item != null)
            {
                TrackedSpawns.Add((item.InstanceGuid, false));
                AreTrackedSpawnsDirty = true;
                LifetimeSpawns.Value += 1;
            }

            ActivelySpawning = false;
        }

        protected override void OnPrefabSpawned(GameObject go)
        {
            //
            // NOTE: NO REASON TO TRACK PREFAB SPAWNS...
            //       Simply determine MaxLifetimeSpawns
            //       by rate of spawn, and delegate
            //       destruction of entities to pre-
            //       existing GameScene systems.
            //
            LifetimeSpawns.Value += 1;
            // The list is unchanged here, but setting the flag makes the next refresh rewrite the
            // string.
            AreTrackedSpawnsDirty = true;
            ActivelySpawning = false;
        }

        private void UpdateTrackedGuids()
        {
            if (!AreTrackedSpawnsDirty)
            {
                return;
            }

            AreTrackedSpawnsDirty = false;

            // An empty list is stored as an empty string, which the loader treats as having
            // nothing to restore.
            if (TrackedSpawns.Count == 0)
            {
                TrackedGuids.Value = string.Empty;
                return;
            }

            StringBuilder sb = new StringBuilder();

            foreach ((Guid guid, bool isEntity) in TrackedSpawns)
            {
                // Each entry is written as "guid:True," or "guid:False,", which leaves a trailing
                // comma. bool.TryParse accepts both of these forms.
                sb.Append($"{guid}:{isEntity},");
            }

            TrackedGuids.Value = sb.ToString();
        }

        private void OnLoadedTrackedGuids()
        {
            string concatenatedGuids = TrackedGuids.Value;

            if (string.IsNullOrEmpty(concatenatedGuids))
            {
                return;
            }

            // The trailing comma produces a final empty element, which the check inside the loop
            // skips.
            string[] guidPairs = concatenatedGuids.Split(',');
            if (guidPairs == null || guidPairs.Length == 0)
            {
                return;
            }

            for (int i = 0; i < guidPairs.Length; i++)
            {
                if (string.IsNullOrEmpty(guidPairs[i]))
                {
                    continue;
                }

                string[] guidParts = guidPairs[i].Split(':');
                // A malformed pair is dropped without notice. Valid pairs are appended to
                // TrackedSpawns without clearing it first and without setting the dirty flag.
                if (guidParts != null &&
                    guidParts.Length == 2 &&
                    !string.IsNullOrEmpty(guidParts[0]) &&
                    !string.IsNullOrEmpty(guidParts[1]) &&
                    Guid.TryParse(guidParts[0], out Guid guid) &&
                    bool.TryParse(guidParts[1], out bool isEntity))
                {
                    TrackedSpawns.Add((guid, isEntity));
                }
            }
        }
    }
}
