/*
 * Base for the game's behavior-tree conditionals. It resolves the owning entity, character, state
 * context, AI context and position validator once in OnStart, and routes OnUpdate through an
 * optional time throttle into the subclass's abstract Update. Subclasses override Update rather
 * than OnUpdate and put their teardown in OnDestroy, which the finalizer calls only while the game
 * manager still exists.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.AI;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    public abstract class IXNORENConditional : Conditional
    {
        public bool ShouldThrottle;
        public float ThrottleWait = 1f;
        
        /// <summary>
        /// Time.time of the last update let through by IsThrottled; starts at zero.
        /// </summary>
        private float LastUpdateTime;
        
        public GameManager Systems => GameManager.Instance;
        public Scene Scene => GameManager.Instance?.Scenes?.Main;
        public Entity BaseEntity { get; private set; }
        public CharacterEntity Character { get; private set; }
        public CharacterStateContext CharacterContext { get; private set; }
        public EntityAIContext AIContext { get; private set; }
        public EntityPositionValidator PositionValidator { get; private set; }

        public override void OnStart()
        {
            base.OnStart();
            // Searches this GameObject and its parents for the entity.
            BaseEntity = gameObject.GetComponentInParent<Entity>();
            Character = BaseEntity as CharacterEntity;
            PositionValidator = gameObject.GetComponentInParent<EntityPositionValidator>();
            // CharacterContext and AIContext stay null for entities that are not a
            // CharacterEntity, so subclasses that read them assume a character.
            if (Character != null)
            {
                CharacterContext = Character.Context;
                AIContext = Character.AI.Context;
            }
        }

        ~IXNORENConditional()
        {
            // Guard against callbacks during the shutdown process
            if (Systems != null)
            {
                OnDestroy();
            }
        }
        
        protected virtual void OnDestroy() { }

        protected abstract TaskStatus Update();

        public override TaskStatus OnUpdate()
        {
            if (IsThrottled())
            {
                // A throttled tick reports Failure, not the previous result.
                return TaskStatus.Failure;
            }
            return Update();
        }

        protected bool IsThrottled()
        {
            if (!ShouldThrottle)
            {
                // No throttling, none of the below matters
                return false;
            }

            // Check independent throttling:
            if (Time.time - LastUpdateTime < ThrottleWait)
            {
                // Not enough time has passed since our last check
                return true;
            }
            // Update the last time we checked
            LastUpdateTime = Time.time;

            // Are we throttled?
            return false;
        }

        /// <summary>
        /// The remaining overrides only forward to the base task.
        /// </summary>
        public override void OnEnd()
        {
            base.OnEnd();
        }

        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }

        public override float GetPriority()
        {
            return base.GetPriority();
        }

        public override float GetUtility()
        {
            return base.GetUtility();
        }
        
        public override void OnBehaviorComplete()
        {
            base.OnBehaviorComplete();
        }

        public override void OnReset()
        {
            base.OnReset();
        }

        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
        }
    }
}
