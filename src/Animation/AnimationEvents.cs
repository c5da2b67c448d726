/*
 * Static publish-subscribe hub for animation-driven moments. Each Trigger method raises its
 * matching static event for one entity. When nothing has subscribed, the null-conditional invoke
 * makes the Trigger call do nothing.
 */
using System;
using UnityEngine;

namespace IXNOREN.Animation
{
    public static class AnimationEvents
    {
        public delegate void OnAttackSwingAnimationBegin(Guid entityId);
        public static event OnAttackSwingAnimationBegin AttackSwingAnimationBeginEvent;
        public static void TriggerAttackSwingAnimationBeginEvent(Guid entityId)
        {
            AttackSwingAnimationBeginEvent?.Invoke(entityId);
        }

        public delegate void OnAttackSwingAnimationEnd(Guid entityId);
        public static event OnAttackSwingAnimationEnd AttackSwingAnimationEndEvent;
        public static void TriggerAttackSwingAnimationEndEvent(Guid entityId)
        {
            AttackSwingAnimationEndEvent?.Invoke(entityId);
        }

        /// <summary>
        /// Footstep handlers also receive a world-space position; FootstepDetector passes the
        /// landing foot bone's position here.
        /// </summary>
        public delegate void OnFootstep(Guid entityId, Vector3 positionWS);
        public static event OnFootstep FootstepEvent;
        public static void TriggerFootstepEvent(Guid entityId, Vector3 positionWS)
        {
            FootstepEvent?.Invoke(entityId, positionWS);
        }
    }
}
