// Stand-in for Kinematic Character Controller's HitStabilityReport: what the motor learns about a hit.
// No hit is ever found here, so the report carries nothing the game reads.
namespace KinematicCharacterController
{
    /// <summary>
    /// The report handed to the hit hooks.
    /// </summary>
    public struct HitStabilityReport
    {
    }
}
