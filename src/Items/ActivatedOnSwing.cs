/*
 * Turns the GameObjects in ActivationTargets on when an attack swing animation begins and off when
 * it ends, but only for the entity whose id equals EntityId. The handlers are added to
 * AnimationEvents in Start and removed in OnDestroy, so they stay attached for as long as the
 * component exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Animation;

namespace IXNOREN.Items
{
    public sealed class ActivatedOnSwing : EquipmentComponentBase
    {
        public List<GameObject> ActivationTargets = new List<GameObject>();

        private void Start()
        {
            AnimationEvents.AttackSwingAnimationBeginEvent += OnAttackSwingAnimationBegin;
            AnimationEvents.AttackSwingAnimationEndEvent += OnAttackSwingAnimationEnd;
        }

        private void OnDestroy()
        {
            AnimationEvents.AttackSwingAnimationBeginEvent -= OnAttackSwingAnimationBegin;
            AnimationEvents.AttackSwingAnimationEndEvent -= OnAttackSwingAnimationEnd;
        }

        /// <summary>
        /// Swing events arrive for every entity, so the id check picks out this owner's swings. A
        /// disabled object ignores them. Null entries in the list are skipped.
        /// </summary>
        private void OnAttackSwingAnimationBegin(Guid entityId)
        {
            // exit conditions
            if (!gameObject.activeSelf || entityId != EntityId) return;
            
            // action
            foreach (GameObject target in ActivationTargets)
            {
                target?.SetActive(true);
            }
        }

        private void OnAttackSwingAnimationEnd(Guid entityId)
        {
            // exit conditions
            if (!gameObject.activeSelf || entityId != EntityId) return;
            
            // action
            foreach (GameObject target in ActivationTargets)
            {
                target?.SetActive(false);
            }
        }
    }
}
