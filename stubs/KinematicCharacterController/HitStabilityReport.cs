// Stand-in for Kinematic Character Controller's HitStabilityReport: what the motor learns about a hit.
// The motor hands one to the ground-hit hooks; it carries nothing, as the game reads nothing from it.
namespace KinematicCharacterController
{
    /// <summary>
    /// The report handed to the hit hooks.
    /// </summary>
    public struct HitStabilityReport
    {
    }
}
