/*
 * Unity component that connects entity, item and animation events to three effect helpers holding
 * the configured sounds and prefabs. Setup subscribes the handlers and then lets each helper
 * resolve its resources, and OnDestroy removes the same eight subscriptions.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using IXNOREN;

using IXNOREN.Utils;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.Animation;

namespace IXNOREN.Entities
{
    public sealed class GlobalEntityEffects : IXNORENBehaviour
    {
        /// <summary>
        /// Ranges in world units. The helpers compare Vector3.Distance against them and pass the
        /// weapon audio pair to PlayAudio as the audible distances.
        /// </summary>
        public const float MaxEffectDistance = 50f;
        public const float MaxWeaponAudioDistance = 15f;
        public const float MinWeaponAudioDistance = 1f;
        public const float MaxFootstepDistance = 25f;
        public const float MaxLandedDistance = 100f;

        /// <summary>
        /// Odin serializes these plain class instances, so their configured ids and prefabs are
        /// stored with this component.
        /// </summary>
        [OdinSerialize]
        EntityStruckEffects StruckEffects = new EntityStruckEffects();

        [OdinSerialize]
        EntityWeaponEffects WeaponEffects = new EntityWeaponEffects();

        [OdinSerialize]
        EntityFootstepEffects FootstepEffects = new EntityFootstepEffects();


        /// <summary>
        /// Call once: each call adds another subscription per handler, so a second call would make
        /// every effect play twice, and OnDestroy would remove only one of them. Prepare runs after
        /// subscribing, so no event may be raised before Setup returns.
        /// </summary>
        public void Setup()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent += StruckEffects.OnEntityHealthModified;

            Systems.Items.Events.WeaponArmedEvent += WeaponEffects.OnWeaponArmed;
            Systems.Items.Events.WeaponDisarmedEvent += WeaponEffects.OnWeaponDisarmed;
            Systems.Items.Events.ShieldArmedEvent += WeaponEffects.OnShieldArmed;
            Systems.Items.Events.ShieldDisarmedEvent += WeaponEffects.OnShieldDisarmed;
            IXNOREN.Animation.AnimationEvents.AttackSwingAnimationBeginEvent += WeaponEffects.OnWeaponSwing;

            IXNOREN.Animation.AnimationEvents.FootstepEvent += FootstepEffects.OnFootstep;
            Systems.Entities.Events.CharacterLandedEvent += FootstepEffects.OnCharacterLandedEvent;

            StruckEffects.Prepare();
            WeaponEffects.Prepare();
            FootstepEffects.Prepare();
        }

        /// <summary>
        /// Must mirror Setup exactly. Removing a delegate that was never added does nothing, but a
        /// handler left out here stays subscribed after this component is destroyed.
        /// </summary>
        void UnregisterEvents()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent -= StruckEffects.OnEntityHealthModified;

            Systems.Items.Events.WeaponArmedEvent -= WeaponEffects.OnWeaponArmed;
            Systems.Items.Events.WeaponDisarmedEvent -= WeaponEffects.OnWeaponDisarmed;
            Systems.Items.Events.ShieldArmedEvent -= WeaponEffects.OnShieldArmed;
            Systems.Items.Events.ShieldDisarmedEvent -= WeaponEffects.OnShieldDisarmed;
            IXNOREN.Animation.AnimationEvents.AttackSwingAnimationBeginEvent -= WeaponEffects.OnWeaponSwing;

            IXNOREN.Animation.AnimationEvents.FootstepEvent -= FootstepEffects.OnFootstep;
            Systems.Entities.Events.CharacterLandedEvent -= FootstepEffects.OnCharacterLandedEvent;
        }

        /// <summary>
        /// Unity calls this when the component is destroyed, which ends all effect handling by this
        /// instance.
        /// </summary>
        void OnDestroy()
        {
            UnregisterEvents();
        }
    }
}
