using Animancer;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using IXNOREN.Audio;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.UI;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Items
{
    /// <summary>
    /// Consumed on invoke: applies up to four stat effects to the owner, plays a sound at the
    /// owner, then destroys one of the stack.
    /// </summary>
    public class ConsumableItem : Item
    {
        public string       OnConsumeAudio;

        public ConsumableEffect Effect1;
        public ConsumableEffect Effect2;
        public ConsumableEffect Effect3;
        public ConsumableEffect Effect4;

        public override void OnInvoke()
        {
            base.OnInvoke();

            // Every effect targets the owner, so with no owner nothing is applied, no sound plays
            // and nothing is destroyed.
            if(EntityOwner == null)
            {
                return;
            }

            // Effects are queued in slot order 1 to 4; unused slots are skipped by InvokeEffect.
            InvokeEffect(ref Effect1);
            InvokeEffect(ref Effect2);
            InvokeEffect(ref Effect3);
            InvokeEffect(ref Effect4);

            Systems.Audio.PlayAudio(
                OnConsumeAudio,
                AudioCategory.Effect,
                EntityOwner.transform.position,
                2.0f,
                15.0f,
                1.0f,
                null
            );

            // Runs after the effects are queued and the sound is started, so both still use the
            // owner and this item's guid.
            Systems.Items.DestroyItem(this, 1);
        }

        private void InvokeEffect(ref ConsumableEffect effect)
        {
            // Empty effect slots are ignored, so an item may fill any subset of the four.
            if(!effect.HasEffect())
            {
                return;
            }

            // An effect type not listed here does nothing.
            switch(effect.Type)
            {
                case ConsumableEffectType.Flat:
                    InvokeFlatEffect(effect.Stat, effect.Value);
                    break;

                case ConsumableEffectType.PercentBase:
                    InvokePercentBaseEffect(effect.Stat, effect.Value, true);
                    break;

                case ConsumableEffectType.PercentCurrent:
                    // PercentCurrent takes the same path with percentBase false, so the amount is
                    // taken from the current value rather than the base.
                    InvokePercentBaseEffect(effect.Stat, effect.Value, false);
                    break;
            }
        }

        /// <summary>
        /// Invoke an effect the modifies a stat by a static value.
        /// </summary>
        /// <param name="stat">The stat to modify.</param>
        /// <param name="value">The amount and direction to achange the state.</param>
        private void InvokeFlatEffect(StatType stat, float value)
        {
            EntityOwner.Stats.EnqueueModification(
                new StatModificationDescriptor()
                {
                    Stat  = stat, 
                    Amount = value,
                    SourceEntity = EntityOwnerGuid, 
                    SourceItem = InstanceGuid,
                    TargetEntity = EntityOwnerGuid,
                    Point = EntityOwner.transform.position
                }
            );
        }

        /// <summary>
        /// Invokes an effect that modifies a stat by a percentage of the stat's value
        /// </summary>
        /// <param name="stat">The stat to modify.</param>
        /// <param name="value">The percentage of the stat's total value by which to change the stat. (0-1)</param>
        /// <param name="percentBase">Whether to check the percent value of the stat's base or current value.</param>
        private void InvokePercentBaseEffect(StatType stat, float value, bool percentBase)
        {
            (float current, float max) = EntityOwner.Stats.GetPercentStatValue(stat, Mathf.Abs(value));

            // A zero base value gives no percentage to apply, so nothing is queued.
            if(MathUtils.IsZero(max))
            {
                return;
            }

            // The magnitude is passed in as an absolute value and the sign is restored here, so a
            // negative value gives a decrease of the same size.
            EntityOwner.Stats.EnqueueModification(
                new StatModificationDescriptor()
                {
                    Stat = stat,
                    Amount = (percentBase ? max : current) * Mathf.Sign(value),
                    SourceEntity = EntityOwnerGuid,
                    SourceItem = InstanceGuid,
                    TargetEntity = EntityOwnerGuid,
                    Point = EntityOwner.transform.position
                }
            );
        }

        /// <summary>
        /// Source list of audio ids, used only by the editor.
        /// </summary>
        private static List<string> AllAudioIds
        {
            get
            {
                return EditorAddressableList.AudioIds;
            }
        }

        private static bool AudioIdsNotLoaded
        {
            get
            {
                // An empty list means the editor has not loaded the ids yet.
                return AllAudioIds.Count == 0;
            }
        }
    }
}
