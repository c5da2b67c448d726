/*
 * Forwards trigger-enter callbacks from its GameObject to the owning Entity. At Start it adds a
 * kinematic, gravity-free Rigidbody if none exists, because Unity reports trigger contacts only
 * when a Rigidbody is involved.
 */
using UnityEngine;

namespace IXNOREN.Entities
{
    public sealed class EntityTriggerDetector : EntityBehaviour
    {
        protected override void Start()
        {
            base.Start();

            if (gameObject.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();

                rigidbody.isKinematic = true;
                rigidbody.useGravity = false;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Entity.OnTriggerEnter(other);
        }
    }
}
