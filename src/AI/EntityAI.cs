using BehaviorDesigner.Runtime;
using IXNOREN.Entities;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.AI
{
    /// <summary>
    /// An EntityBehaviour used to interface with the behaviour designer system.
    /// </summary>
    public sealed class EntityAI : EntityBehaviour
    {
        /// <summary>
        /// The behaviour tree.
        /// </summary>
        public BehaviorTree BehaviourTree;

        /// <summary>
        /// The context of this entity AI.
        /// </summary>
        public EntityAIContext Context;

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void Awake()
        {
            // Ensures the context exists before any tree task reads it.
            Context = gameObject.GetOrAddComponent<EntityAIContext>();

            // A missing tree is only logged; the component keeps running without it. Entity is bound
            // only in Start, so the entity is looked up here.
            if (BehaviourTree == null)
            {
                Logger.Error("Entity '" + gameObject.GetComponentInParent<Entity>()?.Id + "' is missing a behaviour tree.");
            }
        }

        /// <summary>
        /// On death the tree's whole GameObject is deactivated, which stops the tree running.
        /// </summary>
        public override void OnEntityDeath()
        {
            base.OnEntityDeath();

            if (BehaviourTree != null)
            {
                BehaviourTree.gameObject.SetActive(false);
            }
        }
    }
}
