/*
 * Abstract IK entity behaviour that finds the character animator among its parents on Start,
 * declares the IK operations subclasses implement, and on each frame disables every tracked target
 * that has become invalid.
 */
using System.Collections.Generic;
using IXNOREN.Entities;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Animation
{
    public abstract class InverseKinematics : EntityBehaviour
    {
        protected Dictionary<RigKey, IKTargetBase> ActiveTargets = new Dictionary<RigKey, IKTargetBase>();
        public CharacterAnimator Animator { get; private set; }

        protected override void Start()
        {
            base.Start();

            Animator = gameObject.GetComponentInParent<CharacterAnimator>();
        }

        protected virtual void Update()
        {
            if (ActiveTargets.Count == 0)
            {
                return;
            }

            // Iterating over a copy is required because Disable can call back into EndPlaceHandOn,
            // which removes the entry from ActiveTargets while the loop is running.
            foreach (KeyValuePair<RigKey, IKTargetBase> kvp in new List<KeyValuePair<RigKey, IKTargetBase>>(ActiveTargets))
            {
                if (!kvp.Value.IsTargetValid())
                {
                    kvp.Value.Disable(this);
                }
            }
        }

        public abstract void ToggleIK(bool active);
        public abstract void EnableFootGrounding();
        public abstract void DisableFootGrounding();
        public abstract void BeginLookAt(GameObject go);
        public abstract void EndLookAt();
        public abstract void BeginPlaceHandOn(IKHandTarget target);
        public abstract void EndPlaceHandOn(IKHandTarget target);
    }
}
