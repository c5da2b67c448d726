// Stand-in for Kinematic Character Controller's CharacterGroundingReport: what the motor's ground probing
// found.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Whether ground was found, whether it is stable, and its normal.
    /// </summary>
    public struct CharacterGroundingReport
    {
        public bool FoundAnyGround;
        public bool IsStableOnGround;
        public Vector3 GroundNormal;
    }
}
