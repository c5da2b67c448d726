/*
 * Runs designer-configured reactions when the owning entity spawns, dies, is destroyed, collides,
 * is struck, has a child hitbox destroyed or has its trigger entered. Each entity hook passes its
 * event to every entry in EventTriggers through TriggerIf. A matching entry can play audio, spawn
 * from pools, toggle GameObjects, destroy the entity and shake the camera. Entries report when
 * they are finished. Those entries are queued in TriggersToRemove and taken out in the next
 * Update, so the list is never changed while a hook iterates it. Every entry needs Parent set
 * before it fires, and both Awake and OnEntitySpawned set it.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.Utils;

namespace IXNOREN.Entities {

    /// <summary>
    /// Allows a designer to configure behavior to be triggered when a specific event occurs.
    /// The name 'Event' is derived from Unity's Event functions. These events refer to IXNOREN events that are relevant to this object.
    /// </summary>
    public class TriggerOnEvent : SpawnerBehaviour {
        /// <summary>
        /// Configured reactions. The list shrinks as finished entries are removed by Cleanup, and
        /// the component destroys itself once the list is empty.
        /// </summary>
        [OdinSerialize]
        public List<TriggeredOnEvent> EventTriggers = new List<TriggeredOnEvent>();

        /// <summary>
        /// Holds entries that finished during an event hook. They wait here because removing them
        /// from EventTriggers inside the hook's foreach would throw an InvalidOperationException.
        /// </summary>
        private List<TriggeredOnEvent> TriggersToRemove = new List<TriggeredOnEvent>();
        /// <summary>
        /// Lets Cleanup return at once on frames where nothing finished, without walking
        /// TriggersToRemove.
        /// </summary>
        private bool HasTriggerToRemove;

        /// <summary>
        /// Gives every entry its owner, since a TriggeredOnEvent reaches the audio, spawn, entity
        /// and camera systems only through Parent.
        /// </summary>
        private void Awake() {
            foreach (TriggeredOnEvent t in EventTriggers) {
                t.Parent = this;
            }
        }

        /// <summary>
        /// Applies the removals that event hooks have queued since the last frame.
        /// </summary>
        private void Update() {
            Cleanup();
        }

        public override void OnEntitySpawned(bool firstSpawn) {
            base.OnEntitySpawned(firstSpawn);
            CustomSerializer.Deserialize();
            // Parent is assigned again after the CustomSerializer.Deserialize call, so whatever
            // entries EventTriggers holds at this point have an owner before any of them fires.
            foreach (TriggeredOnEvent t in EventTriggers) {
                t.Parent = this;
            }
            foreach (TriggeredOnEvent t in EventTriggers) {
                // wasLoaded is the inverse of firstSpawn, so OnSpawn triggers fire only on the
                // first spawn.
                TriggerIf(t, TriggerEvent.OnSpawn, null, wasLoaded: !firstSpawn);
            }
        }

        public override void OnEntityDeath() {
            base.OnEntityDeath();
            foreach (TriggeredOnEvent t in EventTriggers) {
                TriggerIf(t, TriggerEvent.OnDeath, null);
            }
        }

        public override void OnEntityDestroyed() {
            base.OnEntityDestroyed();
            foreach (TriggeredOnEvent t in EventTriggers) {
                TriggerIf(t, TriggerEvent.OnDestroy, null);
            }
        }

        public override void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude) {
            base.OnEntityCollision(collision, magnitude);
            // Contact points are gathered once per collision and shared by every entry; only
            // OnCollision entries can fire once per point.
            List<SimpleContactPoint> contactPoints = PhysicsUtils.GetContactPoints(collision);
            foreach (TriggeredOnEvent t in EventTriggers) {
                TriggerIf(t, TriggerEvent.OnCollision, contactPoints, collisionMagnitude: magnitude);
            }
        }

        public override void OnSelfTriggerEnteredByEntity(Entity entity) {
            base.OnSelfTriggerEnteredByEntity(entity);
            foreach(TriggeredOnEvent t in EventTriggers) {
                TriggerIf(t, TriggerEvent.OnTriggerEnter, null);
            }
        }

        public override void OnEntityStruck(Entity entity, Items.WeaponItem weapon, Vector3 point, Vector3 normal, EntityHitBox hitbox) {
            base.OnEntityStruck(entity, weapon, point, normal, hitbox);
            // A strike carries a single hit point and normal, wrapped as a one-element list so
            // spawns can be placed where the weapon landed.
            List<SimpleContactPoint> contactPoints = new List<SimpleContactPoint>(1) { new SimpleContactPoint(point, normal) };
            foreach (TriggeredOnEvent t in EventTriggers) {
                TriggerIf(t, TriggerEvent.OnStruck, contactPoints);
            }
        }

        public override void OnEntityChildDestroyed(EntityHitBox destroyHitbox) {
            base.OnEntityChildDestroyed(destroyHitbox);
            foreach (TriggeredOnEvent t in EventTriggers) {
                // AffectedHitbox is set only for this call so TriggerSpawns can use the destroyed
                // hitbox's collider. It is then cleared so later events fall back to the shell
                // collider.
                t.AffectedHitbox = destroyHitbox;
                TriggerIf(t, TriggerEvent.OnChildDestroy, null);
                t.AffectedHitbox = null;
            }
        }

        /// <summary>
        /// Queues the entry when Trigger reports it is finished. The entry stays in EventTriggers
        /// until the next Cleanup, so another event in the same frame still reaches it.
        /// </summary>
        private void TriggerIf(TriggeredOnEvent triggeredEvent, TriggerEvent currentEvent, List<SimpleContactPoint> contactPoints, bool wasLoaded = false, CollisionMagnitudeType collisionMagnitude = CollisionMagnitudeType.None) {
            if (triggeredEvent.Trigger(currentEvent, wasLoaded, collisionMagnitude, contactPoints)) {
                TriggersToRemove.Add(triggeredEvent);
                HasTriggerToRemove = true;
            }
        }

        /// <summary>
        /// Removes every queued entry, then resets the queue and the flag. If no entries remain,
        /// Destroy(this) removes only this component, leaving the GameObject and its other
        /// components in place.
        /// </summary>
        private void Cleanup() {
            if (!HasTriggerToRemove) return;
            foreach (TriggeredOnEvent t in TriggersToRemove) {
                EventTriggers.Remove(t);
            }
            TriggersToRemove.Clear();
            HasTriggerToRemove = false;
            
            // No more scripts to manage? Just destroy the object!
            if (EventTriggers.Count == 0) {
                Destroy(this);
            }
        }

        /// <summary>
        /// Events a TriggeredOnEvent can listen for; each value is raised by exactly one of the
        /// entity hooks above.
        /// </summary>
        public enum TriggerEvent {
            OnSpawn,
            OnDestroy,
            OnCollision,
            OnStruck,
            OnChildDestroy,
            OnDeath,
            OnTriggerEnter
        }

        /// <summary>
        /// TriggerOnEvent is a way of defining a unique behaviors for combinations of Events and Features. When an event occurs, TriggerOnEvent will search through its existing Triggers to see if the event has a specific behaviors defined to execute.
        /// </summary>
        public sealed class TriggeredOnEvent {
            public TriggerEvent Event;
            public bool TriggerOnce = true;

            /// <summary>
            /// Minimum collision magnitude for OnCollision entries. ShouldTrigger compares it by
            /// the enum's underlying values, and every other event ignores it.
            /// </summary>
            public CollisionMagnitudeType CollisionThreshold = CollisionMagnitudeType.Medium;
            public LayerMask CollisionLayer = -1; // Everything
            /// <summary>
            /// When false, an OnCollision entry runs its full reaction once per contact point
            /// instead of once per collision.
            /// </summary>
            public bool FirstPointOfContactOnly = true;

            // Audio
            public string Audio = string.Empty;
            public AudioCategory AudioType = AudioCategory.Effect;
            /// <summary>
            /// Distance range and volume scale passed to the audio system when the clip plays at
            /// the parent's position.
            /// </summary>
            public float MinDistance = 1f;
            public float MaxDistance = 20f;
            public float VolumeModifier = 1f;

            // Spawn
            [OdinSerialize]
            public ChanceSpawnPool ChanceSpawns = new ChanceSpawnPool();
            [OdinSerialize]
            public WeightedSpawnPool WeightedSpawns = new WeightedSpawnPool();
            
            /// <summary>
            /// Identifier of a predefined pool passed to the spawn system; it is spawned alongside
            /// the two pools above on the same trigger.
            /// </summary>
            public string PredefinedSpawnPool;

            // Activation
            public List<GameObject> ToActivate = new List<GameObject>();
            public List<GameObject> ToDeactivate = new List<GameObject>();

            // Damage
            public bool ShouldDestroy;

            // Effects
            [HideInInspector]
            public TriggerOnEvent Parent;
            /// <summary>
            /// Contact being processed by the Trigger loop. It is null outside that loop and for
            /// events that supply no contact points.
            /// </summary>
            private SimpleContactPoint PointOfContact;
            [HideInInspector]
            public EntityHitBox AffectedHitbox;
            /// <summary>
            /// Camera shake applied around the parent's position with ScreenShakeStrength, using
            /// the min and max distances passed to Shake.Apply.
            /// </summary>
            public bool ScreenShake;
            public float ScreenShakeStrength;
            public float ScreenShakeMinDistance = 1f;
            public float ScreenShakeMaxDistance = 10f;

            // QoL Vars
            private bool CanTriggerMultipleTimes => Event != TriggerEvent.OnSpawn && Event != TriggerEvent.OnDestroy;
            private bool HasNeedCollisionThreshold => Event == TriggerEvent.OnCollision;
            private bool HasAudioEvent => !string.IsNullOrEmpty(Audio);
            private bool IsDestroyedEvent => Event == TriggerEvent.OnDestroy;

            /* Public */
            public bool Trigger(TriggerEvent currentEvent, bool wasLoaded, CollisionMagnitudeType collisionMagnitude, List<SimpleContactPoint> contactPoints) {
                // Whether to fire and whether to be removed are decided separately, so an entry
                // can finish without having fired. The reaction steps run once per count from
                // GetTriggerCount. PointOfContact is reset afterwards so a later call never sees a
                // stale contact.
                bool wasTriggered = ShouldTrigger(currentEvent, wasLoaded, collisionMagnitude);
                bool shouldBeRemoved = ShouldRemove(currentEvent, wasTriggered);
                if (wasTriggered) {
                    int triggerCount = GetTriggerCount(contactPoints);
                    for (int i = 0; i < triggerCount; i++) {
                        SetActivePointOfContact(i, contactPoints);
                        TriggerAudio();
                        TriggerSpawns();
                        TriggerActivations();
                        TriggerDamage();
                        TriggerEffects(); // Should be last!!
                    }
                    PointOfContact = null;
                }
                return shouldBeRemoved;
            }

            /* Private */
            private bool ShouldTrigger(TriggerEvent currentEvent, bool wasLoaded, CollisionMagnitudeType collisionMangitude) {
                if (currentEvent != Event)
                    return false;
                // An OnSpawn entry fires only when the entity was not loaded. An OnCollision entry
                // fires when the incoming magnitude is at or above CollisionThreshold. Every other
                // matched event fires unconditionally.
                return Event switch {
                    TriggerEvent.OnSpawn => !wasLoaded,
                    TriggerEvent.OnDestroy => true,
                    TriggerEvent.OnCollision => CollisionThreshold <= collisionMangitude,
                    TriggerEvent.OnStruck => true,
                    TriggerEvent.OnChildDestroy => true,
                    TriggerEvent.OnDeath => true,
                    TriggerEvent.OnTriggerEnter => true,
                    _ => false
                };
            }

            /// <summary>
            /// OnSpawn and OnDestroy entries finish as soon as their event arrives, even if they
            /// did not fire, so an OnSpawn entry on a loaded entity is removed without running.
            /// OnChildDestroy entries are never removed, whatever TriggerOnce says. The rest are
            /// removed only after firing with TriggerOnce set.
            /// </summary>
            private bool ShouldRemove(TriggerEvent currentEvent, bool wasTriggered) {
                if (currentEvent != Event)
                    return false;
                return Event switch {
                    TriggerEvent.OnSpawn => true,
                    TriggerEvent.OnDestroy => true,
                    TriggerEvent.OnChildDestroy => false,
                    _ => (wasTriggered && TriggerOnce),
                };
            }

            /// <summary>
            /// Example: an OnCollision entry with FirstPointOfContactOnly false and a collision
            /// reporting 3 contacts runs 3 times, once per point. Any other event, or a null or
            /// empty contact list, gives 1.
            /// </summary>
            private int GetTriggerCount(List<SimpleContactPoint> contactPoints) {
                if (!HasNeedCollisionThreshold)
                    return 1;
                if (FirstPointOfContactOnly)
                    return 1;
                if (contactPoints.IsNullOrEmpty())
                    return 1;
                return contactPoints.Count;
            }

            /// <summary>
            /// A missing list or an index past its end leaves PointOfContact null, so the spawn
            /// calls receive a null point and normal.
            /// </summary>
            private void SetActivePointOfContact(int i, List<SimpleContactPoint> contactPoints) {
                if (contactPoints.IsNullOrEmpty()) {
                    PointOfContact = null;
                    return;
                }
                if (i >= contactPoints.Count) {
                    PointOfContact = null;
                    return;
                }
                PointOfContact = contactPoints[i];
            }

            private void TriggerAudio() {
                if (string.IsNullOrEmpty(Audio)) return;
                // Resolves the Audio id through the audio dictionary and plays it at the parent's
                // position; an empty id skips audio entirely.
                AudioResource aud = Parent.Systems.Audio.AudioDictionary.GetAudioResource(Audio);
                Parent.Systems.Audio.PlayAudio(aud, AudioType, positionWS:Parent.transform.position, minDistance:MinDistance, maxDistance:MaxDistance, volume:VolumeModifier);
            }

            private void TriggerSpawns() {
                // Spawns use the parent's shell collider. An OnChildDestroy entry uses the
                // destroyed hitbox's Collider instead when one is found.
                Collider shell = Parent.SpawnShellCollider;
                if (Event == TriggerEvent.OnChildDestroy) {
                    shell = AffectedHitbox?.GetComponent<Collider>() ?? shell;
                }
                // Three pools are spawned in turn: first the predefined pool by id, then the
                // chance pool and the weighted pool with the parent's SpawnDelay. Each call
                // receives the parent's spawn callbacks.
                Parent.Systems.Spawns.SpawnFromPool(PredefinedSpawnPool, Parent.gameObject, shell, PointOfContact?.Point, PointOfContact?.Normal, Parent.OnEntitySpawned, Parent.OnItemSpawned, Parent.OnPrefabSpawned);
                Parent.Systems.Spawns.SpawnFromPool(ChanceSpawns, Parent.gameObject, shell, PointOfContact?.Point, PointOfContact?.Normal, spawnDelay:Parent.SpawnDelay, Parent.OnEntitySpawned, Parent.OnItemSpawned, Parent.OnPrefabSpawned);
                Parent.Systems.Spawns.SpawnFromPool(WeightedSpawns, Parent.gameObject, shell, PointOfContact?.Point, PointOfContact?.Normal, spawnDelay: Parent.SpawnDelay, Parent.OnEntitySpawned, Parent.OnItemSpawned, Parent.OnPrefabSpawned);
            }

            private void TriggerActivations() {
                // Activation runs before deactivation, so a GameObject listed in both ends up
                // inactive.
                if (!ToActivate.IsNullOrEmpty()) {
                    foreach (GameObject g in ToActivate) {
                        g.SetActive(true);
                    }
                }
                if (!ToDeactivate.IsNullOrEmpty()) {
                    foreach (GameObject g in ToDeactivate) {
                        g.SetActive(false);
                    }
                }
            }

            private void TriggerDamage() {
                // An OnDestroy entry never requests destruction, because that event is raised from
                // OnEntityDestroyed.
                if (ShouldDestroy && !IsDestroyedEvent) {
                    Parent.Systems.Entities.DestroyEntity(Parent.EntityGuid);
                }
            }

            private void TriggerEffects() {
                if (ScreenShake) {
                    IXNOREN.General.Behaviors.Shake.Apply(Parent.Systems.PlayerData.PlayerCameraGo, new IXNOREN.General.Behaviors.Shake.ShakeDescriptor() { Strength = ScreenShakeStrength }, Parent.transform.position, ScreenShakeMinDistance, ScreenShakeMaxDistance);
                }
            }

            private static List<string> AllSpawnPoolIds => EditorAddressableList.SpawnPoolIds;
            private static bool SpawnPoolIdsNotLoaded => AllSpawnPoolIds.Count == 0;
            private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
            private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
        }
    }
}
