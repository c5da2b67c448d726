using UnityEngine;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Sets up a handler that relays Collider OnCollisionEnter() etc events to attached CollisionReceiver.
    /// </summary>
    public class CollisionPublisher : EntityBehaviour
    {
        /// <summary>
        /// The subscriber that will receive events invoked on Monobehaviour's occurring on GameObjects with this script.
        /// NOTE:  Doesn't support multiple receivers, as it's unlikely.
        /// </summary>
        public CollisionSubscriber Subscriber;

        /// <summary>
        /// Unity sends these to the object holding the collider, so they are passed on to the
        /// subscriber on another object.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            Subscriber.OnPublishedCollisionEnter(collision);
        }

        private void OnCollisionExit(Collision collision)
        {
            Subscriber.OnPublishedCollisionExit(collision);
        }

        private void OnTriggerEnter(Collider other)
        {
            Subscriber.OnPublishedTriggerEnter(other);
        }

        private void OnTriggerExit(Collider other)
        {
            Subscriber.OnPublishedTriggerExit(other);
        }
    }
}
