/*
 * Resting arms state and the arms machine's default. It is always valid, flags the arms as idle
 * and fades out the arms animation layer with a 0.2 fade.
 */
using IXNOREN.Animation;

namespace IXNOREN.Entities.State.Character
{
    public sealed class ArmsIdleState : CharacterState
    {
        public override CharacterStateType StateType
        {
            get { return CharacterStateType.ArmsIdle; }
        }

        public override bool IsValidState()
        {
            return true;
        }

        public override bool CanTransitionTo(int state)
        {
            return true;
        }

        public override bool CanTransitionFrom(int state)
        {
            return true;
        }

        public override void OnStateEnter(int previousState)
        {
            Context.IsArmsIdle = true;
            CharacterAnimator.FadeOutLayer(CharacterLayer.Arms, 0.2f);
        }

        public override void OnStateExit(int previousState)
        {
            Context.IsArmsIdle = false;
        }

        public override void OnStateUpdate()
        {
            // Asking to exit on every update makes the machine search each frame. When this is the
            // default and nothing else is valid, the default is chosen again, and TransitionTo
            // ignores the repeated id, so the state stays.
            ShouldStateExit = true;
        }
    }
}
