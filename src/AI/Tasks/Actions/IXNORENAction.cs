/*
 * Shared base for the game's behavior tree actions. Each time a task starts, it finds the owning
 * entity, character, movement controller and both context objects from the task's game object
 * hierarchy, so subclasses must call base.OnStart before using them. Systems and Scene read the
 * GameManager singleton on every access. The finalizer calls the overridable OnDestroy hook only
 * while that singleton exists; the other overrides just forward to the base class.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;

namespace IXNOREN.AI.Tasks.Actions
{
    public abstract class IXNORENAction : Action
    {
        public GameManager Systems => GameManager.Instance;
        /// <summary>
        /// The null-conditional chain yields null when the manager or its scene collection is
        /// absent.
        /// </summary>
        public Scene Scene => GameManager.Instance?.Scenes?.Main;
        
        public Entity BaseEntity { get; private set; }
        public CharacterEntity Character { get; private set; }
        public CharacterController Controller { get; private set; }
        public CharacterStateContext CharacterContext { get; private set; }
        public EntityAIContext AIContext { get; private set; }
        
        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();

            BaseEntity = gameObject.GetComponentInParent<Entity>();
            // The as-cast leaves Character null for entities that are not a CharacterEntity;
            // CharacterContext and AIContext then keep their earlier values, which are null on the
            // first start.
            Character = BaseEntity as CharacterEntity;
            // Controller is looked up on its own, so it can be found even when Character is null.
            Controller = gameObject.GetComponentInParent<CharacterController>();
            
            if (Character != null)
            {
                CharacterContext = Character.Context;
                AIContext = Character.AI.Context;
            }
        }

        ~IXNORENAction()
        {
            if (Systems != null)
            {
                OnDestroy();
            }
        }

        protected virtual void OnDestroy()
        {
            
        }
        
        public override TaskStatus OnUpdate()
        {
            return base.OnUpdate();
        }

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
