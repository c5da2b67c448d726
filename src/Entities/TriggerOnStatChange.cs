/*
 * Activates GameObjects when a stat on the owning entity changes by a large enough amount in a
 * chosen direction.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Entities {
    public sealed class TriggerOnStatChange : EntityBehaviour {
        [OdinSerialize]
        public List<TriggerDescriptor> Triggers = new List<TriggerDescriptor>();

        /// <summary>
        /// Each descriptor that matches the modified stat is checked against the raw
        /// modifier.Amount. A positive amount counts as Positive, zero or less counts as Negative,
        /// and the absolute value must reach Threshold. For example, Amount -5 with Threshold 3
        /// activates a Negative or Any descriptor but not a Positive one.
        /// </summary>
        public override void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount) {
            foreach(TriggerDescriptor descriptor in Triggers) {
                if (descriptor.Stat != modifier.Stat) continue;
                StatChangeDirection direction = modifier.Amount > 0 ? StatChangeDirection.Positive : StatChangeDirection.Negative;
                bool thresholdMet = Mathf.Abs(modifier.Amount) >= descriptor.Threshold;
                if ((descriptor.Direction == StatChangeDirection.Any || descriptor.Direction == direction) && thresholdMet) {
                    descriptor.Target?.SetActive(true);
                }
            }
        }

        public sealed class TriggerDescriptor {
            public StatType Stat;
            public float Threshold;
            public StatChangeDirection Direction;
            public GameObject Target;
        }

        public enum StatChangeDirection {
            Any,
            Positive,
            Negative
        }
    }
}
