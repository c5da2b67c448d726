// Stand-in for Kinematic Character Controller's KinematicCharacterMotor: moves a capsule character by the
// velocity and rotation its ICharacterController gives. Plain: no collision, no ground probing (no ground is
// ever found); each fixed step calls the character's hooks in the motor's order and moves the transform by
// velocity * deltaTime.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Keeps the position, rotation and velocity of the character. Each FixedUpdate: BeforeCharacterUpdate,
    /// (ground probing, which finds nothing) PostGroundingUpdate, UpdateRotation, UpdateVelocity, the move,
    /// then AfterCharacterUpdate.
    /// </summary>
    [RequireComponent(typeof(CapsuleCollider))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule;

        /// <summary>
        /// The character whose hooks the motor calls; the motor does nothing without one.
        /// </summary>
        public ICharacterController CharacterController;

        /// <summary>
        /// What the last ground probing found.
        /// </summary>
        public CharacterGroundingReport GroundingStatus = new CharacterGroundingReport();

        /// <summary>
        /// The position during and after the motor's update.
        /// </summary>
        public Vector3 TransientPosition { get; private set; }

        /// <summary>
        /// The character's up direction.
        /// </summary>
        public Vector3 CharacterUp => TransientRotation * Vector3.up;

        private Quaternion TransientRotation;
        private Vector3 BaseVelocity;

        private void Awake()
        {
            if (Capsule == null)
            {
                Capsule = GetComponent<CapsuleCollider>();
            }
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
        }

        /// <summary>
        /// Turns ground probing on or off; it finds nothing here either way.
        /// </summary>
        public void SetGroundSolvingActivation(bool stabilitySolveActive)
        {
        }

        /// <summary>
        /// Moves the character to position at once.
        /// </summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
            TransientPosition = position;
        }

        /// <summary>
        /// Skips ground snapping for the given time; there is no ground to snap to here.
        /// </summary>
        public void ForceUnground(float time = 0.1f)
        {
        }

        private void FixedUpdate()
        {
            if (CharacterController == null)
            {
                return;
            }

            var deltaTime = Time.fixedDeltaTime;

            // Whatever the game set on the transform since the last step is where the update starts.
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;

            CharacterController.BeforeCharacterUpdate(deltaTime);

            // Ground probing finds no ground.
            GroundingStatus = new CharacterGroundingReport();
            CharacterController.PostGroundingUpdate(deltaTime);

            var rotation = TransientRotation;
            CharacterController.UpdateRotation(ref rotation, deltaTime);
            TransientRotation = rotation;

            var velocity = BaseVelocity;
            CharacterController.UpdateVelocity(ref velocity, deltaTime);
            BaseVelocity = velocity;

            TransientPosition += BaseVelocity * deltaTime;
            transform.position = TransientPosition;
            transform.rotation = TransientRotation;

            CharacterController.AfterCharacterUpdate(deltaTime);
        }
    }
}
