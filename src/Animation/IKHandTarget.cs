/*
 * Describes where and how a hand should be placed by IK: target object, position and rotation
 * weights, reach, push and an optional bend goal. Enabling or disabling it passes the target to
 * the given InverseKinematics, and it stays valid only while its hand target object exists.
 */
using UnityEngine;

namespace IXNOREN.Animation
{
    public sealed class IKHandTarget : IKTargetBase
    {
        public enum Handiness
        {
            Left,
            Right
        }

        public Handiness Hand;
        public GameObject HandTarget;
        public GameObject ShoulderTarget;
        public float ShoulderTargetWeight;
        public float HandTargetWeight = 1f;
        public float HandTargetRotationWeight = 1f;
        public float Pull = 1f;
        public float Reach = 0.05f;
        public float Push = 0.5f;
        public float PushParent = 0f;
        public GameObject BendGoal;
        public float BendGoalWeight = 0.65f;

        /// <summary>
        /// The base IK Update checks this every frame; once HandTarget is null or destroyed, the
        /// hand placement is ended.
        /// </summary>
        public override bool IsTargetValid()
        {
            if (HandTarget == null)
            {
                return false;
            }
            return true;
        }

        public override void Enable(InverseKinematics kinematics)
        {
            kinematics.BeginPlaceHandOn(this);
        }

        public override void Disable(InverseKinematics kinematics)
        {
            kinematics.EndPlaceHandOn(this);
        }
    }
}
