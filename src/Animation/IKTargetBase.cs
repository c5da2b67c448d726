/*
 * Contract for IK targets that judge their own validity and start or stop their effect on an
 * InverseKinematics.
 */
namespace IXNOREN.Animation
{
    public abstract class IKTargetBase
    {
        public abstract bool IsTargetValid();
        public abstract void Enable(InverseKinematics kinematics);
        public abstract void Disable(InverseKinematics kinematics);
    }
}
