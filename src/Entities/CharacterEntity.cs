/*
 * Character entity holding melee settings and references to its sibling components. During Awake,
 * each reference left unassigned in the inspector is filled with the first matching component
 * found on the object or its children.
 */
using UnityEngine;
using IXNOREN.Abilities;
using IXNOREN.Animation;
using IXNOREN.AI;
using IXNOREN.Audio;
using IXNOREN.Entities.Character;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;
using IXNOREN.Items;
using CharacterController = IXNOREN.Input.CharacterController;

namespace IXNOREN.Entities
{
    public class CharacterEntity : Entity
    {
        public CharacterSize Size = CharacterSize.Large;
        public float MeleeRange = 1.0f;
        public DamageType UnarmedDamageType = DamageType.Blunt;

        public CharacterStateContext Context;
        public CharacterController Controller;
        public CharacterAnimator Animator;
        public Inventory Inventory;
        public AbilityBook AbilityBook;
        public EntityAI AI;
        public CharacterAudioMap AudioMap;
        public CharacterGroup Group;

        protected override void Awake()
        {
            base.Awake();

            // Inspector assignments win, and Unity's overloaded != also treats a destroyed
            // component as missing. Controller is the input CharacterController alias, not
            // Unity's. AI and Group are not looked up here.
            Context = Context != null ? Context : gameObject.GetComponentInChildren<CharacterStateContext>();
            Controller = Controller != null ? Controller : gameObject.GetComponentInChildren<CharacterController>();
            Animator = Animator != null ? Animator : gameObject.GetComponentInChildren<CharacterAnimator>();
            Inventory = Inventory != null ? Inventory : gameObject.GetComponentInChildren<Inventory>();
            AbilityBook = AbilityBook != null ? AbilityBook : gameObject.GetComponentInChildren<AbilityBook>();
            AudioMap = AudioMap != null ? AudioMap : gameObject.GetComponentInChildren<CharacterAudioMap>();
        }

        /// <summary>
        /// Virtual so subclasses can compute the range; the base returns the MeleeRange field.
        /// </summary>
        public virtual float GetMeleeAttackRange()
        {
            return MeleeRange;
        }
    }
}
