using UnityEngine;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Receives OnCollisionEnter() etc events that are forwarded from the CollisionPublisher
    /// </summary>
    public class CollisionSubscriber : EntityBehaviour
    {
        /// <summary>
        /// Empty defaults, so subclasses override only the events they care about.
        /// </summary>
        public virtual void OnPublishedCollisionEnter(Collision collision) { }
        public virtual void OnPublishedCollisionExit(Collision collision) { }
        public virtual void OnPublishedTriggerEnter(Collider other) { }
        public virtual void OnPublishedTriggerExit(Collider other) { }
    }
}
