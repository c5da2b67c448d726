/*
 * Switches off an entity's physics and puts back exactly what it changed. Disable makes
 * non-kinematic, colliding rigidbodies kinematic, turns off solid colliders and disables the
 * listed motor and buoyancy behaviours, keeping a list for each group. Enable restores only the
 * listed objects and drops the lists. A non-null list marks its group as already disabled, so
 * repeated Disable or Enable calls do nothing more.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.Vehicles
{
    public sealed class VehicleDisabledEntity
    {
        private Entity Entity;

        private List<Rigidbody> DisabledRigidbodies;
        private List<Collider> DisabledColliders;
        private List<MonoBehaviour> DisabledComponents;

        /// <summary>
        /// Component types switched off besides rigidbodies and colliders. Only instances that are
        /// enabled MonoBehaviours are changed.
        /// </summary>
        private static Type[] ComponentTypesToDisable =
        {
            typeof(KinematicCharacterController.KinematicCharacterMotor),
            typeof(IXNOREN.General.Behaviors.Buoyancy.PlayerControllerBuoyancy),
        };

        public VehicleDisabledEntity(Entity entity)
        {
            this.Entity = entity;
        }

        public void Disable()
        {
            // With no entity, both Disable and Enable do nothing.
            if (Entity == null)
            {
                return;
            }

            DisableRigidbodies();
            DisableColliders();
            DisableGeneric();
        }

        private void DisableRigidbodies()
        {
            if (DisabledRigidbodies != null)
            {
                return;
            }

            DisabledRigidbodies = new List<Rigidbody>();

            foreach (Rigidbody rb in Entity.GetComponentsInChildren<Rigidbody>())
            {
                // Bodies that are already kinematic or not colliding are left alone and not
                // listed, so Enable does not switch them on. Example: of three bodies with one
                // kinematic, two are changed and later restored, and the third stays kinematic.
                if (rb.isKinematic || !rb.detectCollisions)
                {
                    continue;
                }

                rb.isKinematic = true;
                rb.detectCollisions = false;
                DisabledRigidbodies.Add(rb);
            }
        }

        private void DisableColliders()
        {
            if (DisabledColliders != null)
            {
                return;
            }

            DisabledColliders = new List<Collider>();

            foreach (Collider collider in Entity.GetComponentsInChildren<Collider>())
            {
                // Triggers keep working. Colliders that are already off are not recorded, so
                // Enable leaves them off.
                if (collider.enabled == false || collider.isTrigger)
                {
                    continue;
                }

                collider.enabled = false;
                DisabledColliders.Add(collider);
            }
        }

        private void DisableGeneric()
        {
            if (DisabledComponents != null)
            {
                return;
            }

            List<Component> components = Entity.gameObject.GetComponentsInChildren(true, ComponentTypesToDisable);
            DisabledComponents = new List<MonoBehaviour>(components.Count);

            foreach (Component component in components)
            {
                if (component is MonoBehaviour behaviour && behaviour.enabled)
                {
                    behaviour.enabled = false;
                    DisabledComponents.Add(behaviour);
                }
            }
        }

        public void Enable()
        {
            if (Entity == null)
            {
                return;
            }

            EnableRigidbodies();
            EnableColliders();
            EnableGeneric();
        }

        private void EnableRigidbodies()
        {
            if (DisabledRigidbodies == null)
            {
                return;
            }

            foreach (Rigidbody rb in DisabledRigidbodies)
            {
                // Only dynamic, colliding bodies were listed, so these are exactly the values they
                // had before Disable.
                rb.isKinematic = false;
                rb.detectCollisions = true;
            }

            // Dropping the list lets a later Disable record the current state afresh.
            DisabledRigidbodies = null;
        }

        private void EnableColliders()
        {
            if (DisabledColliders == null)
            {
                return;
            }

            foreach (Collider collider in DisabledColliders)
            {
                collider.enabled = true;
            }

            DisabledColliders = null;
        }

        private void EnableGeneric()
        {
            if (DisabledComponents == null)
            {
                return;
            }

            foreach (MonoBehaviour behavior in DisabledComponents)
            {
                behavior.enabled = true;
            }

            DisabledComponents = null;
        }
    }
}
