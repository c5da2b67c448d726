// Stand-in for Behavior Designer's Task: the base of every task, with the lifecycle hooks the tree calls
// (OnAwake once, OnStart when the task starts, OnUpdate each tick, OnEnd when it stops) and the object it
// runs on.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// A behaviour tree task. The BehaviorTree that owns it sets gameObject and transform before OnAwake.
    /// </summary>
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        /// <summary>
        /// Joins the task to the object its tree is on.
        /// </summary>
        internal void Bind(GameObject owner)
        {
            gameObject = owner;
            transform = owner.transform;
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        /// <summary>
        /// One tick of the task; a task that does not override it succeeds at once.
        /// </summary>
        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public virtual void OnPause(bool paused)
        {
        }

        public virtual float GetPriority()
        {
            return 0f;
        }

        public virtual float GetUtility()
        {
            return 0f;
        }

        public virtual void OnBehaviorComplete()
        {
        }

        public virtual void OnReset()
        {
        }

        public virtual void OnDrawGizmos()
        {
        }
    }
}
