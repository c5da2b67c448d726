using UnityEngine;

using System.Collections.Generic;
using IXNOREN.Animation;
using IXNOREN.Entities.State.Character;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Toggles the ragdoll functionality on the character.
    /// NOTE:  Lives on target attachment of RagdollManager (so AttachmentsDescriptor can link to it)
    /// </summary>
    public sealed class CharacterRagdoll : EntityBehaviour
    {
        /// <summary>
        /// Each ragdoll component on the child hierarchy.
        /// NOTE:  This excludes Transform, CharacterJoin, Rigidbody and Collider (which are assumed to be co-located).
        /// </summary>
        public List<GameObject> RagdollObjects = new List<GameObject>();

        /// <summary>
        /// Useful to query so we can start the act after ragdoll ceases to move!
        /// </summary>
        private Rigidbody RootRigidbodyOnDeath;

        /// <summary>
        /// True if any ragdoll elements are active.
        /// </summary>
        public bool IsRagdollEnabled { get; private set; }

        /// <summary>
        /// True if any part of the ragdoll isn't at rest.
        /// </summary>
        public bool IsMoving { get; private set; }

        /// <summary>
        /// Finds the root plus every joint object that has both a Collider and a Rigidbody.
        /// </summary>
        private void FindRagdollObjects()
        {
            RagdollObjects.Clear();

            // Grab the ROOT of the ragdoll. NOTE that in our hierarchy, this is one step above where we find our first CharacterJoint
            bool foundRoot = false;
            foreach (CharacterJoint joint in gameObject.GetComponentsInChildren<CharacterJoint>())
            {
                Collider jointCollider = joint.gameObject.GetComponent<Collider>();
                Rigidbody jointRigidbody = joint.gameObject.GetComponent<Rigidbody>();

                // Add the root of the ragdoll once... NOTE:  This is the connected body of the first JOINT we find, not that Joint itself.
                if (!foundRoot)
                {
                    // connectedBody is read before the null check, so a joint with no connected
                    // body fails here.
                    GameObject connected = joint.connectedBody.gameObject;
                    CharacterJoint subJoint = connected?.GetComponent<CharacterJoint>();
                    // The root is the first connected body that has no CharacterJoint of its own;
                    // it is added once, whether or not it has a collider.
                    if (connected != null && subJoint == null)
                    {
                        foundRoot = true;
                        RagdollObjects.Add(connected);
                    }
                }

                // All previous pass two components : Collider and Rigidbody
                if (jointCollider != null && jointRigidbody != null)
                {
                    // Joints that lack either a collider or a rigidbody are left out of the
                    // toggles.
                    RagdollObjects.Add(joint.gameObject);
                }
            }
        }

        private void Update()
        {
            // As long as the root rigidbody isn't moving, the whole ragdoll is done!
            if (IsRagdollEnabled)
            {
                // Only the root's speed is checked; with no root body recorded, the ragdoll never
                // counts as moving.
                IsMoving = RootRigidbodyOnDeath != null ? !MathUtils.IsZero(RootRigidbodyOnDeath.linearVelocity, 0.0001f) : false;
            }
            else
            {
                IsMoving = false;
            }
        }

        #region Ragdoll Toggles

        public void EnableRagdollComponents()
        {
            ToggleRagdoll(true, ragdollComponentsOnly: false);
        }

        public void DisableRagdollComponents()
        {
            ToggleRagdoll(false, ragdollComponentsOnly: false);
        }

        /// <summary>
        /// Data must be a boxed bool; anything else throws at the cast.
        /// </summary>
        public override bool OnEntityActionTriggered(EntityActionType actionType, object data)
        {
            if (actionType == EntityActionType.Ragdoll)
            {
                // Always switches the related components as well, same as the public toggles.
                ToggleRagdoll((bool)data, false);
                return true;
            }

            return false;
        }

        private void ToggleRagdoll(bool enableRagdoll, bool ragdollComponentsOnly = false)
        {
            // The flag is set even when the object list is empty and nothing else changes.
            IsRagdollEnabled = enableRagdoll;
            ToggleRagdollComponents(enableRagdoll);

            // If we don't just need to toggle the rigidbody/collider components, then toggle other components as well, e.g., IK
            if (!ragdollComponentsOnly)
            {
                ToggleRelatedComponents(enableRagdoll);
            }
        }

        /// <summary>
        /// Toggles the kinematic state on Rigidbody and the enabled state on Collider components.
        /// </summary>
        /// <param name="enableRagdoll"></param>
        private void ToggleRagdollComponents(bool enableRagdoll)
        {
            // With nothing listed, only the flag and the related components change.
            if (RagdollObjects.IsNullOrEmpty())
            {
                return;
            }

            foreach (GameObject ragdollObject in RagdollObjects)
            {
                var rb = ragdollObject.gameObject.GetComponent<Rigidbody>();
                var collider = ragdollObject.gameObject.GetComponent<Collider>();

                if (rb != null)
                {
                    // Kinematic while alive, so animation drives the bones; physics takes over
                    // only during a ragdoll.
                    rb.isKinematic = !enableRagdoll;
                }

                if (collider != null)
                {
                    collider.enabled = enableRagdoll;
                }
            }
        }

        private void ToggleRelatedComponents(bool enableRagdoll)
        {
            // For non-character entities only the physics components are switched.
            var characterEntity = Entity as CharacterEntity;
            if (characterEntity == null)
            {
                return;
            }

            // The context flag is kept in step with the physics state.
            characterEntity.Context.IsRagdoll = enableRagdoll;

            // Disable Inverse Kinematics if ragdolling, as the IK would prevent realistic ragdoll!
            characterEntity.Animator.InverseKinematics.ToggleIK(!enableRagdoll);
        }

        /// <summary>
        /// Routes through the entity action so that the rest of the entity sees the toggle as well.
        /// </summary>
        private void EditorToggleRagdoll(bool toggleOn)
        {
            Entity.TriggerEntityAction(EntityActionType.Ragdoll, toggleOn);
        }
        #endregion
    }
}
