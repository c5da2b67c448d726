// Stand-in for Kinematic Character Controller's KinematicCharacterMotor: moves a capsule character by the
// velocity and rotation its ICharacterController gives. Plain: its only collision work is ground probing, a
// downward ray over the live colliders (Physics), which keeps the character on stable ground and lets a jump
// leave it; nothing else stops it. Each fixed step calls the character's hooks in the motor's order and moves
// the transform by velocity * deltaTime.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Keeps the position, rotation and velocity of the character. Each FixedUpdate: BeforeCharacterUpdate,
    /// ground probing (with IsColliderValidForCollisions, ProcessHitStabilityReport and OnGroundHit for the
    /// ground found), PostGroundingUpdate, UpdateRotation, UpdateVelocity, the move, then AfterCharacterUpdate.
    /// </summary>
    [RequireComponent(typeof(CapsuleCollider))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        /// <summary>Ground whose normal leans further than this from the character's up is found but not stable.</summary>
        private const float MaxStableSlopeAngle = 60f;

        /// <summary>How far below the capsule's bottom ground is found when the character was not on stable ground.</summary>
        private const float GroundTolerance = 0.05f;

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
        private bool GroundSolvingActive = true;
        private float UngroundTime;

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
        /// Turns ground probing on or off; while off, no ground is found.
        /// </summary>
        public void SetGroundSolvingActivation(bool stabilitySolveActive)
        {
            GroundSolvingActive = stabilitySolveActive;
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
        /// Finds no ground, so nothing snaps the character to it, for the given time.
        /// </summary>
        public void ForceUnground(float time = 0.1f)
        {
            UngroundTime = time;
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

            ProbeGround(deltaTime);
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

        /// <summary>
        /// Casts a ray down the character's up axis from the capsule's centre, past its bottom by the capsule's
        /// radius when it stood on stable ground last step (so it follows the ground down), else by
        /// GroundTolerance; the nearest valid collider hit, not a trigger and not under this character, is the
        /// ground. Nothing is found while probing is off, during ForceUnground's time, or while the character
        /// moves up. On stable ground the capsule's bottom is put on the ground and its downward velocity is
        /// dropped; steeper ground only lifts it out and drops the velocity into it, so it slides.
        /// </summary>
        private void ProbeGround(float deltaTime)
        {
            bool wasStable = GroundingStatus.IsStableOnGround;
            GroundingStatus = new CharacterGroundingReport();
            UngroundTime -= deltaTime;
            Vector3 up = CharacterUp;
            if (!GroundSolvingActive || UngroundTime > 0f || Vector3.Dot(BaseVelocity, up) > 0.01f)
            {
                return;
            }

            Vector3 center = TransientPosition + TransientRotation * Capsule.center;
            float toBottom = Mathf.Max(Capsule.height * 0.5f, Capsule.radius);
            RaycastHit ground = default;
            foreach (RaycastHit hit in Physics.RaycastAll(center, -up, toBottom + (wasStable ? Capsule.radius : GroundTolerance), ~0, QueryTriggerInteraction.Ignore))
            {
                if ((ground.collider == null || hit.distance < ground.distance) && !IsOwnCollider(hit.collider) && CharacterController.IsColliderValidForCollisions(hit.collider))
                {
                    ground = hit;
                }
            }
            if (ground.collider == null)
            {
                return;
            }

            var report = new HitStabilityReport();
            CharacterController.ProcessHitStabilityReport(ground.collider, ground.normal, ground.point, TransientPosition, TransientRotation, ref report);
            GroundingStatus.FoundAnyGround = true;
            GroundingStatus.GroundNormal = ground.normal;
            GroundingStatus.IsStableOnGround = Vector3.Dot(ground.normal, up) >= Mathf.Cos(MaxStableSlopeAngle * Mathf.Deg2Rad);
            CharacterController.OnGroundHit(ground.collider, ground.normal, ground.point, ref report);

            float lift = toBottom - ground.distance;
            if (GroundingStatus.IsStableOnGround || lift > 0f)
            {
                TransientPosition += up * lift;
                Vector3 against = GroundingStatus.IsStableOnGround ? up : ground.normal;
                float into = Vector3.Dot(BaseVelocity, against);
                if (into < 0f)
                {
                    BaseVelocity -= against * into;
                }
            }
        }

        private bool IsOwnCollider(Collider collider)
        {
            for (Transform current = collider.transform; current != null; current = current.parent)
            {
                if (current == transform)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
