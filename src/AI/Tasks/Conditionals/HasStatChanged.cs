/*
 * Reports, once per change, that a chosen stat on the owning entity was modified, and can make
 * whoever caused it the AI target. OnStart subscribes to the entity stats' local modification
 * event, and the handler latches a flag and the source id. The next Update consumes both and
 * succeeds, so several changes between updates collapse into one success carrying the latest
 * source.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using IXNOREN.Entities;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskDescription("Succeeds if the tracked stat has changed since the last update.")]
    public sealed class HasStatChanged : IXNORENConditional
    {
        public StatType Stat;
        public bool OnPositiveChange = true;
        public bool OnNegativeChange = true;
        public bool SetChangeSourceAsTarget;
        public bool OverwriteExistingTarget;
        
        private bool HasChanged;
        private Guid? SourceEntityId;

        public override void OnStart()
        {
            base.OnStart();

            if (BaseEntity.Stats == null)
            {
                Logger.Warning("AI Component HasStatChanged is on Entity without an EntityStats component.");
                return;
            }

            if (!BaseEntity.Stats.HasStat(Stat))
            {
                Logger.Warning($"AI Component HasStatChanged is on Entity without the tracked stat ({Stat})");
                return;
            }
            
            // Removing before adding keeps a single subscription when the task starts more than
            // once.
            BaseEntity.Stats.LocalEntityStatModifiedEvent -= OnLocalEntityStatModified;
            BaseEntity.Stats.LocalEntityStatModifiedEvent += OnLocalEntityStatModified;
        }

        protected override void OnDestroy()
        {
            if (BaseEntity.Stats != null)
            {
                BaseEntity.Stats.LocalEntityStatModifiedEvent -= OnLocalEntityStatModified;
            }
        }

        protected override TaskStatus Update()
        {
            if (!HasChanged)
            {
                return TaskStatus.Failure;
            }

            if (SetChangeSourceAsTarget && SourceEntityId.HasValue)
            {
                // An existing target is only replaced when OverwriteExistingTarget is set; a
                // source id with no live entity yields a null target object.
                if (OverwriteExistingTarget || !AIContext.HasTarget)
                {
                    AIContext.TargetObject = Systems.Entities.GetEntity(SourceEntityId.Value)?.gameObject;
                }
            }
            
            HasChanged = false;
            SourceEntityId = null;
            return TaskStatus.Success;
        }
        
        private void OnLocalEntityStatModified(StatType stat, float adjustedAmount, Guid sourceEntityId)
        {
            if (Stat != stat)
            {
                return;
            }
            
            // A zero adjustment matches neither branch and is ignored, as is a change of -5 when
            // OnNegativeChange is false.
            if (adjustedAmount > 0f && OnPositiveChange)
            {
                HasChanged = true;
                // An empty Guid means no known source and is stored as null, so Update skips
                // targeting.
                SourceEntityId = sourceEntityId == Guid.Empty ? null : sourceEntityId;
            }
            else if (adjustedAmount < 0f && OnNegativeChange)
            {
                HasChanged = true;
                SourceEntityId = sourceEntityId == Guid.Empty ? null : sourceEntityId;
            }
        }
    }
}
