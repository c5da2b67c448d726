/*
 * Abstract base for character movement that turns look and input vectors into state on a
 * CharacterStateContext, found among the children at Start, which subclasses read to move the
 * body. SetLookDirection and SetInputDirection both recompute MovementDirection, so either call
 * keeps it consistent with the other. Vehicle and ragdoll entity actions, and death, are handled
 * here; death and ragdoll clear input and block movement through ToggleController. Subclasses
 * apply position, velocity and rotation overrides and the Y-velocity reset, while MinimumY and
 * MaximumY are only stored here.
 */
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Entities.Vehicles;
using IXNOREN.Utils;

namespace IXNOREN.Input {
    public abstract class CharacterController : EntityBehaviour {

        // Movement settings
        public bool AllowMovement { get; protected set; } = true;
        public float MovementSpeed = 75f; // units/second
        /// <summary>
        /// Multipliers the kinematic subclass applies to MovementSpeed; sprint takes precedence
        /// over run.
        /// </summary>
        public float RunModifier = 3f;
        public float SprintModifier = 3f;
        public float BackwardModifier = 0.5f;
        public float SwimModifier = 0.65f;

        // Jumping settings
        public Vector3 Gravity = new Vector3(0, -50f, 0f);
        public float JumpStrength = 5f;
        public float JumpDelay = 0.5f;

        /// <summary>
        /// Null means no clamp. The kinematic subclass applies a value once after a motor update
        /// and then clears it.
        /// </summary>
        protected float? MinimumY;

        protected float? MaximumY;

        public CharacterStateContext Context { get; private set; }

        public bool ShouldJump { get; protected set; } = false;

        public VehicleController Vehicle { get; protected set; }

        protected override void Start() {
            base.Start();

            Context = gameObject.GetComponentInChildren<CharacterStateContext>();
        }

        public override void OnEntityDeath() {
            base.OnEntityDeath();

            ToggleController(false);
        }

        /// <summary>
        /// Returns true when the action was handled. Ragdoll data must be a boxed bool, otherwise
        /// the cast throws.
        /// </summary>
        public override bool OnEntityActionTriggered(EntityActionType actionType, object data) {
            switch(actionType) {
                case EntityActionType.EnterVehicle:
                    OnEntityEnteredVehicle(data as VehicleController);
                    return true;
                case EntityActionType.ExitVehicle:
                    OnEntityExitedVehicle();
                    return true;
            }

            if(actionType == EntityActionType.Ragdoll) {
                bool isRagdoll = (bool)data;
                ToggleController(!isRagdoll);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears input, running and sprinting before setting AllowMovement, so re-enabling does
        /// not resume stale input.
        /// </summary>
        protected virtual void ToggleController(bool toggleOn) {
            SetInputDirection(Vector3.zero);
            SetIsRunning(false);
            SetIsSprinting(false);

            SetAllowMovement(toggleOn);
        }

        public virtual void SetLookDirection(Vector3 forward, Vector3 up, bool turnEntityToFace = false) {
            // we want our look direction to be based on our transform's up
            Context.LookDirection = forward.normalized;
            Context.LookDirectionXZ = forward.xnz().normalized;

            // determine the right direction from the forward direction
            var right = Vector3.Cross(-forward, up).normalized;
            Context.LookRight = right;
            Context.LookRightXZ = right.xnz().normalized;

            UpdateMovementDirection();

            // When requested, the body is also turned to face the flattened look direction.
            if(turnEntityToFace) {
                SetRotationOverride(Quaternion.LookRotation(Context.LookDirectionXZ, Vector3.up));
            }
        }

        /// <summary>
        /// RotateTowards turns by at most turnRateRadians * deltaTime, e.g. 3 rad/s at 0.02 s
        /// allows 0.06 rad, and the 0 keeps the length of the forward vector.
        /// </summary>
        public virtual void TurnTowards(Vector3 targetPos, float turnRateRadians) {
            // Compute the direction to the target
            Vector3 directionToTarget = (targetPos - transform.position).xnz().normalized;

            // Rotate towards the target using an incremental rotation
            Vector3 newLookDirection = Vector3.RotateTowards(
                transform.forward,
                directionToTarget,
                turnRateRadians * Time.deltaTime, // Turn rate
                0
            );

            // Update the look direction
            SetLookDirection(newLookDirection, transform.up, true);
        }

        /// <summary>
        /// Sets the raw input direction for movement
        /// </summary>
        /// <param name="direction"></param>
        public virtual void SetInputDirection(Vector3 direction) {
            // Only the xnz() form of the direction is used. A zero magnitude counts as not moving
            // and stores a zero input.
            var dirXNZ = direction.xnz();

            Context.IsMoving = dirXNZ.magnitude > 0;
            if(Context.IsMoving) {
                Context.InputDirection = dirXNZ.normalized;
            } else {
                Context.InputDirection = Vector3.zero;
            }

            UpdateMovementDirection();
        }

        /// <summary>
        /// InputDirection.z scales the flattened look forward and x scales the flattened look
        /// right. Example: input (0.707, 0, 0.707) with look +Z gives movement (0.707, 0, 0.707).
        /// IsMovingBackward changes only while there is movement, so it keeps its last value after
        /// stopping.
        /// </summary>
        private void UpdateMovementDirection() {
            // compute the directional movement parts
            Vector3 forwardMovement = Context.LookDirectionXZ * Context.InputDirection.z;
            Vector3 sideMovement = Context.LookRightXZ * Context.InputDirection.x;

            // compute the final movement direction
            var movementMul = Context.IsMoving ? 1f : 0f;
            Context.MovementDirection = (forwardMovement + sideMovement) * movementMul;
            if(Context.MovementDirection.magnitude > 0) {
                // normalize if we have any movement
                Context.MovementDirection.Normalize();

                // set backward flag
                Context.IsMovingBackward = Context.IsMoving && Context.InputDirection.z < 0;
            }
        }

        public virtual void SetIsRunning(bool isRunning) {
            Context.IsRunning = isRunning;
        }

        /// <summary>
        /// Entities without a stamina stat may always sprint; others need stamina above zero at the
        /// moment of the call.
        /// </summary>
        public virtual void SetIsSprinting(bool isSprinting) {
            if(!isSprinting) {
                Context.IsSprinting = false;
                return;
            }

            if(!Entity.Stats.HasStat(StatType.Stamina)) {
                Context.IsSprinting = true;
                return;
            }

            (float stamina, float _) = Entity.Stats.GetStatValue(StatType.Stamina);
            Context.IsSprinting = stamina > 0;
        }

        /// <summary>
        /// The flag is consumed and cleared by the subclass's jump handling.
        /// </summary>
        public virtual void SetShouldJump() {
            this.ShouldJump = true;
        }

        public virtual void SetAllowMovement(bool allowMovement) {
            this.AllowMovement = allowMovement;
        }

        /// <summary>
        /// Subclasses apply these to their motor; the look and input code here relies on them.
        /// </summary>
        public abstract void SetPositionOverride(Vector3 position, bool resetVelocity = true);
        public abstract void SetVelocityOverride(Vector3 velocity);
        public abstract void SetRotationOverride(Quaternion rotation);
        public abstract void ResetYVelocity();

        public void SetMinY(float? y) {
            MinimumY = y;
        }

        public void SetMaxY(float? y) {
            MaximumY = y;
        }

        /// <summary>
        /// Vehicle is null when the action data is not a VehicleController.
        /// </summary>
        protected virtual void OnEntityEnteredVehicle(VehicleController vehicle) {
            Vehicle = vehicle;
        }

        protected virtual void OnEntityExitedVehicle() {
            Vehicle = null;
        }
    }
}
