using UnityEngine;
using IXNOREN.Entities;
using KinematicCharacterController;
using UnityEngine.InputSystem;

namespace IXNOREN.Input {
    /// <summary>
    /// Feeds the motor's update callbacks; overrides set here are single-use and consumed by the
    /// next callback.
    /// </summary>
    public abstract class KinematicCharacterController : CharacterController, ICharacterController {
        protected KinematicCharacterMotor Motor { get; private set; }

        protected Vector3? VelocityOverride = null;

        protected Quaternion? RotationOverride = null;

        protected float LastJump = 0;

        private bool ShouldResetYVelocity = false;

        protected override void Start() {
            base.Start();

            // grab the character motor reference
            Motor = gameObject.GetComponent<KinematicCharacterMotor>();
            if(Motor != null) {
                Motor.CharacterController = this;
                // Routing the start position through the override also zeroes velocity and fires
                // the teleport event for players.
                SetPositionOverride(transform.position, true);
            } else {
                Debug.LogError("Character controller is missing KinematicCharacterMotor");
            }
        }

        protected override void ToggleController(bool toggleOn) {
            base.ToggleController(toggleOn);

            Motor.enabled = toggleOn;
            Motor.Capsule.enabled = toggleOn;
        }

        protected virtual void Update() {
            // Update the probe activation before the character motor runs so that grounding logic is correct
            Motor.SetGroundSolvingActivation(!Context.IsSubmerged);

            // update grounded
            Context.IsGrounded = Motor.GroundingStatus.IsStableOnGround;
            if(Context.IsGrounded) {
                Context.LastGroundedPosition = transform.position;
                Context.LastGroundedTime = Time.time;
            }
        }

        public override void SetPositionOverride(Vector3 position, bool resetVelocity = true) {
            if(Entity.IsPlayer) {
                // The old position is read before the motor moves the character.
                Systems.Entities.Events.TriggerPlayerTeleportedEvent(Entity as HumanoidEntity, gameObject.transform.position, position);
            }

            // send it to the motor
            Motor.SetPosition(position, true);

            if(resetVelocity) {
                SetVelocityOverride(Vector3.zero);
            }
        }

        public override void SetVelocityOverride(Vector3 velocity) {
            VelocityOverride = velocity;
        }

        public override void SetRotationOverride(Quaternion rotation) {
            RotationOverride = rotation;
        }

        public override void ResetYVelocity() {
            ShouldResetYVelocity = true;
        }

        #region ICharacterController

        /// <summary>
        /// Update rotation based on velocity and look direction
        /// </summary>
        public virtual void UpdateRotation(ref Quaternion currentRotation, float deltaTime) {
            if(Context.IsRagdoll) {
                return;
            }

            // rotate to face look direction
            if(Context.IsMoving) {
                // A pending rotation override is applied after this and wins over the move-facing
                // rotation.
                transform.rotation = Quaternion.LookRotation(Context.LookDirectionXZ, Vector3.up);
            }

            // force rotation
            if(RotationOverride.HasValue) {
                transform.rotation = RotationOverride.Value;
                RotationOverride = null;
            }

            // set the current value so the motor can finish calculations
            currentRotation = transform.rotation;
        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the character has finished its movement update
        /// </summary>
        public virtual void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime) {
            if(VelocityOverride.HasValue) {
                // An override replaces all computed velocity for one update, including gravity and
                // jump.
                currentVelocity = VelocityOverride.Value;
                VelocityOverride = null;
                return;
            }

            if(Context.IsRagdoll) {
                currentVelocity = Vector3.zero;
                return;
            }

            Vector3 movementDir = Context.MovementDirection;

            // compute the movement speed
            var backwardModifier = Context.IsMovingBackward ? BackwardModifier : 1f;
            var movementModifier = GetLandMovementModifier();
            var waterModifier = Context.IsSubmerged ? SwimModifier : 1f;
            var blockModifier = Context.IsBlocking ? 0.75f : 1f;
            var moveMul = Context.IsMoving ? 1f : 0f;
            // Example: 75 × run 3 × backward 0.5 at deltaTime 0.02 gives 2.25.
            var movementSpeed = MovementSpeed * backwardModifier * movementModifier * waterModifier * blockModifier * moveMul * deltaTime;

            // scale input direction
            Vector3 targetMovementVelocity = movementDir * movementSpeed * (AllowMovement ? 1f : 0f);

            // handle jumping
            Vector3 jumpVelocity = Vector3.zero;
            if(ShouldResetYVelocity) {
                ShouldResetYVelocity = false;
                // The reset happens before vertical velocity is carried over, so it clears falling
                // speed before gravity is added.
                currentVelocity.y = 0;
            }
            targetMovementVelocity.y = currentVelocity.y; // don't change vertical velocity
            HandleJumping(ref jumpVelocity, currentVelocity);

            // handle gravity
            HandleGravity(deltaTime, ref targetMovementVelocity);

            // set final velocity
            currentVelocity = Vector3.Lerp(currentVelocity, targetMovementVelocity, 1f - Mathf.Exp(-15 * deltaTime));
            currentVelocity += jumpVelocity;
        }

        private float GetLandMovementModifier() {
            if(Context.IsSprinting) {
                return SprintModifier;
            } else if(Context.IsRunning) {
                return RunModifier;
            } else {
                return 1f;
            }
        }

        protected virtual void HandleJumping(ref Vector3 jumpVelocity, Vector3 currentVelocity) {
            if(ShouldJump && AllowMovement) {
                ShouldJump = false;

                Vector3 jumpDir = Motor.CharacterUp;
                // On unstable ground such as a steep slope the jump pushes along the ground normal
                // instead of straight up.
                if(Motor.GroundingStatus.FoundAnyGround && !Motor.GroundingStatus.IsStableOnGround) {
                    jumpDir = Motor.GroundingStatus.GroundNormal;
                }

                // Makes the character skip ground probing/snapping on its next update. 
                // If this line weren't here, the character would remain snapped to the ground when trying to jump.
                Motor.ForceUnground(0.1f);

                // Subtracts current vertical speed so each jump gives the same upward speed even
                // while falling.
                jumpVelocity = jumpDir * JumpStrength - Vector3.Project(currentVelocity, Motor.CharacterUp);
            }
        }

        protected virtual void HandleGravity(float deltaTime, ref Vector3 movementVelocity) {
            //Apply Gravity - NOT IF STANDING ON STABLE GROUND
            if(Context.IsSubmerged || Motor.GroundingStatus.IsStableOnGround) {
                return;
            }

            movementVelocity += Gravity * deltaTime;
        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called before the character begins its movement update
        /// </summary>
        public virtual void BeforeCharacterUpdate(float deltaTime) { }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the character has finished its movement update and after any collision ProcessHitStabilityReport calls have been made
        /// </summary>
        public virtual void PostGroundingUpdate(float deltaTime) { }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the Motor has finished everything in its update
        /// </summary>
        public virtual void AfterCharacterUpdate(float deltaTime) {
            if(!MinimumY.HasValue && !MaximumY.HasValue) {
                return;
            }

            // The clamp uses the motor's resolved position for this step and does not reset
            // velocity.
            Vector3 min = Motor.TransientPosition;
            if(MinimumY.HasValue) {
                min.y = Mathf.Max(MinimumY.Value, min.y);
                MinimumY = null;
            }
            if(MaximumY.HasValue) {
                min.y = Mathf.Min(MaximumY.Value, min.y);
                MaximumY = null;
            }

            SetPositionOverride(min, false);
        }

        /// <summary>
        /// Called by KinematicCharacterMotor
        /// </summary>
        public virtual bool IsColliderValidForCollisions(Collider coll) {
            // ignore triggers
            return !coll.isTrigger;
        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the character detects a ground hit
        /// </summary>
        public virtual void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) { }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the character detects a hit during its movement sweeps
        /// </summary>
        public virtual void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) { }

        /// <summary>
        /// Evaluates the stability of a hit and figures out details about the ground
        /// </summary>
        public virtual void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport) {

        }

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the character's movement logic detects a hit that it cannot interpret as a Step, a ground hit, or a movement hit
        /// </summary>
        public virtual void OnDiscreteCollisionDetected(Collider hitCollider) {

        }
        #endregion
    }
}
