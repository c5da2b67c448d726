using UnityEngine;
using IXNOREN.Animation;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Triggers events when the associated feet colliders touch the ground.
    /// </summary>
    public sealed class FootCollisionDetector : CollisionSubscriber
    {
        public float EventRate = 0.25f;

        private float LastEventTime;

        /// <summary>
        /// A kinematic body is added when missing so that foot triggers raise events.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // We need a rigidbody on ourselves to register collisions
            if (gameObject.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rb = gameObject.AddComponent<Rigidbody>();
                rb.isKinematic = true; // NOTE:  Kinematic bodies still generate collision events for all non-kinematic
                rb.useGravity = false;
            }
        }

        #region Publisher Responses

        private void TriggerFootstepEvent()
        {
            // Example: with EventRate 0.25, a touch 0.1 s after the last event is dropped.
            if ((Time.time - LastEventTime) < EventRate)
            {
                return; // alleviate event spam caused by jitter while walking or idling
            }

            AnimationEvents.TriggerFootstepEvent(EntityGuid, transform.position);
            // The time is stamped only when an event fires, so ignored touches do not push the
            // window back.
            LastEventTime = Time.time;
        }

        /// <summary>
        /// Only trigger entry counts as a step; collisions and exits are ignored.
        /// </summary>
        public override void OnPublishedTriggerEnter(Collider other)
        {
            TriggerFootstepEvent();
        }

        #endregion
    }
}
