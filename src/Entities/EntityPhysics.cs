/*
 * Buffers collision and trigger-enter reports for entities and delivers them one physics step
 * after they arrive. The enqueue methods stamp each event with the current Tick and ignore a
 * repeat for the same entity and the same other GameObject within that tick. FixedUpdate first
 * advances Tick and then drains both queues of events from earlier ticks, invoking entity
 * callbacks and raising manager events. Tick only grows, so each queue stays ordered by tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;
 
namespace IXNOREN.Entities
{
    public sealed class EntityPhysics : IXNORENBehaviour
    {
        /// <summary>
        /// Counts FixedUpdate calls since Start. Every event enqueued between two steps shares one
        /// value.
        /// </summary>
        public long Tick { get; private set; }

        private Queue<EntityCollisionEvent> CollisionQueue = new Queue<EntityCollisionEvent>();
        private Queue<EntityTriggerEvent> TriggerQueue = new Queue<EntityTriggerEvent>();

        private void Start()
        {
            Tick = 0;
        }

        private void FixedUpdate()
        {
            // Tick is incremented before draining. Events stamped 5 become eligible as soon as
            // Tick reaches 6, while events arriving during step 6 wait for the next step.
            Tick++;
            ProcessCollisionQueue();
            ProcessTriggerQueue();
        }
        
        public void EnqueueEntityCollision(Guid entityGuid, Collision collision)
        {
            if (IsCollisionInQueue(entityGuid, collision))
            {
                return;
            }

            CollisionQueue.Enqueue(new EntityCollisionEvent
            {
                Tick = Tick,
                EntityGuid = entityGuid,
                Collision = collision,
            });
        }

        /// <summary>
        /// This is a linear scan over the whole queue. Only entries carrying the current Tick can
        /// match, because Is compares ticks first.
        /// </summary>
        private bool IsCollisionInQueue(Guid entityGuid, Collision collision)
        {
            foreach (EntityCollisionEvent item in CollisionQueue)
            {
                //
                // NOTE: Filters for duplicate colliders since shape-specific collider
                //        overlaps can occur (i.e. Handle's CapsuleCollider and BoxCollider).
                //
                if (item.Is(Tick, entityGuid, collision))
                {
                    return true;
                }
            }

            return false;
        }

        private void ProcessCollisionQueue()
        {
            // Draining stops at the first event with the current tick. Since the queue is
            // tick-ordered, every event behind it is current as well.
            while (CollisionQueue.Count > 0 &&
                   CollisionQueue.Peek().Tick < Tick)
            {
                EntityCollisionEvent e = CollisionQueue.Dequeue();

                Entity entity = Systems.Entities.GetEntity(e.EntityGuid);
                // The classification is computed even when the entity lookup fails, so the manager
                // event below still receives it.
                CollisionMagnitudeType classification = CollisionMagnitude.Classify(e.Collision);

                if (entity != null)
                {
                    entity.OnEntityCollision(e.Collision, classification);
                }

                // This event is raised whether or not the entity was found.
                Systems.Entities.Events.TriggerEntityCollidedEvent(e.EntityGuid, classification, e.Collision, e.Tick);
            }
        }

        private sealed class EntityCollisionEvent
        {
            public long Tick;
            public Guid EntityGuid;
            public Collision Collision;

            /// <summary>
            /// The match compares the other side's GameObject rather than its Collider. Two
            /// colliders on the same object therefore count as one event.
            /// </summary>
            public bool Is(long tick, Guid entityGuid, Collision collision)
            {
                if (tick != Tick)
                {
                    return false;
                }

                if (entityGuid != EntityGuid)
                {
                    return false;
                }

                if (collision.gameObject != Collision.gameObject)
                {
                    return false;
                }

                return true;
            }
        }

        public void EnqueueEntityTriggerEnter(Guid entityGuid, Collider trigger)
        {
            if (IsTriggerInQueue(entityGuid, trigger))
            {
                return;
            }

            TriggerQueue.Enqueue(new EntityTriggerEvent
            {
                Tick = Tick,
                EntityGuid = entityGuid,
                Trigger = trigger,
            });
        }

        private bool IsTriggerInQueue(Guid entityGuid, Collider trigger)
        {
            foreach (EntityTriggerEvent item in TriggerQueue)
            {
                //
                // NOTE: Filters for duplicate colliders since shape-specific collider
                //        overlaps can occur (i.e. Handle's CapsuleCollider and BoxCollider).
                //
                if (item.Is(Tick, entityGuid, trigger))
                {
                    return true;
                }
            }

            return false;
        }

        private void ProcessTriggerQueue()
        {
            while (TriggerQueue.Count > 0 &&
                   TriggerQueue.Peek().Tick < Tick)
            {
                // The trigger's Collider is tested against null below, which for Unity objects
                // also catches a destroyed one. A skipped event raises neither callbacks nor the
                // manager event.
                EntityTriggerEvent te = TriggerQueue.Dequeue();

                // The trigger's object may have been destroyed since the event was queued.
                if (te.Trigger == null)
                {
                    continue;
                }

                Entity triggeringEntity = Systems.Entities.GetEntity(te.EntityGuid);
                // The entity that owns the trigger collider, found by searching up from the
                // collider's GameObject.
                Entity selfEntity = te.Trigger.GetComponentInParent<Entity>();

                if (triggeringEntity != null)
                {
                    triggeringEntity.OnEntityTriggerEntered(te.Trigger);
                }

                if (selfEntity != null)
                {
                    // triggeringEntity may be null here and is passed along unchanged.
                    selfEntity.OnSelfTriggerEnteredByEntity(triggeringEntity);
                }

                // This passes the processing Tick, whereas the collision path passes the queued
                // e.Tick.
                Systems.Entities.Events.TriggerEntityTriggerEnteredEvent(te.EntityGuid, te.Trigger, Tick);
            }
        }

        private sealed class EntityTriggerEvent
        {
            public long Tick;
            public Guid EntityGuid;
            public Collider Trigger;

            /// <summary>
            /// Same rule as the collision matcher: same tick, same entity and same trigger
            /// GameObject.
            /// </summary>
            public bool Is(long tick, Guid entityGuid, Collider trigger)
            {
                if (tick != Tick) 
                {
                    return false;
                }

                if (entityGuid != EntityGuid)
                {
                    return false;
                }

                if (trigger.gameObject != Trigger.gameObject)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
