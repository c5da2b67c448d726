/*
 * Shared per-character flags and vectors that the character's state machines read and write; each
 * machine finds it as a parent component. Its only logic is the per-frame movement sample.
 */
using System;
using IXNOREN.Entities.Combat;
using IXNOREN.Input;
using UnityEngine;

namespace IXNOREN.Entities.State.Character
{
    public class CharacterStateContext : EntityStateContext
    {
        public bool IsAlive = true;

        public bool IsGrounded = true;

        public Vector3 LastGroundedPosition;
        public float LastGroundedTime;

        public bool IsSubmerged;
        public float LastSubmergedTime;

        public bool IsInVehicle;

        public MovementInputStyle MovementStyle;

        public bool IsMoving;
        public bool IsMovingBackward;
        public Vector3 MovementDirection;
        public Vector3 MovementDelta;
        public Vector3 LastPosition;

        public bool IsRunning;
        public bool IsSprinting;
        public bool IsJumping;

        public bool IsRagdoll;

        public Vector3 LookDirection = Vector3.forward;
        public Vector3 LookDirectionXZ = Vector3.forward;
        public Vector3 LookRight = Vector3.right;
        public Vector3 LookRightXZ = Vector3.right;
        public Vector3 InputDirection = Vector3.forward;

        public bool IsInCombat;
        public bool IsArmed;
        public bool IsAttacking;
        public bool IsBlocking;
        public BlockingStyle BlockingStyle;
        public bool IsStaggered;
        public bool IsDazed;

        public bool HasTargetLock;
        public Guid LockedTarget = Guid.Empty;

        public bool IsBaseIdle;
        public bool IsArmsIdle;

        /// <summary>
        /// AttackingState sets this on exit while the legs are idle, as a request to restart the
        /// idle animation.
        /// </summary>
        public bool ShouldRefreshBaseIdle;

        protected override void Update()
        {
            base.Update();

            // The delta is the displacement since the previous Update, so it scales with frame
            // time. Example: moving from (1,0,2) to (1,0,3) gives (0,0,1).
            MovementDelta = transform.position - LastPosition;
            LastPosition = transform.position;
        }
    }
}
