/*
 * Checks whether the character behind AIContext.TargetObject is still alive. While it lives the
 * task returns ResultIfAlive, which is Running by default and keeps the task active; once it is
 * not alive the task returns Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Combat")]
    [TaskDescription("Checks if the current target character is still alive. Can either spin or return out on alive status.")]
    public sealed class IsTargetCharacterAlive : IXNORENConditional
    {
        public TaskStatus ResultIfAlive = TaskStatus.Running;

        /// <summary>
        /// Cached component, fetched again only when the target object changes.
        /// </summary>
        private CharacterEntity TargetCharacter;

        protected override TaskStatus Update()
        {
            GetTargetCharacter();
            if (TargetCharacter == null)
            {
                // Fails when no character has been resolved from the target object.
                return TaskStatus.Failure;
            }

            if (TargetCharacter.Stats.LifeState == EntityLifeState.Alive)
            {
                return ResultIfAlive;
            }

            return TaskStatus.Success;
        }

        private void GetTargetCharacter()
        {
            if (TargetCharacter != null && TargetCharacter.gameObject == AIContext.TargetObject)
            {
                return;
            }

            if (AIContext.TargetObject != null)
            {
                TargetCharacter = AIContext.TargetObject.GetComponent<CharacterEntity>();   
            }
        }
    }
}
